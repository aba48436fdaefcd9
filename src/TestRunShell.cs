/*
 * Launches the shell script arquivoteste.sh from the app's data folder through the operating
 * system shell, without waiting.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class TestRunShell : MonoBehaviour
{
    public void RunShell()
    {
        ProcessStartInfo proc = new ProcessStartInfo();
        proc.FileName = "arquivoteste.sh";
        proc.WorkingDirectory = Application.dataPath;
        proc.UseShellExecute = true;
        Process.Start(proc);

    }
}
