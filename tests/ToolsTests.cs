/*
 * Runs standalone tool scenes started by index: 12 for the face overlay and the scroll list, 13
 * for the log report, and 4 for the shell runner. Each test prepares its inputs on disk before
 * starting the scene.
 */
using System.IO;
using StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        [Fact]
        public void TapClosesTheFaceOverlay()
        {
            App.Start(12);
            App.Do("load Rosto", "wait 0.1");
            Assert.True(App.Loaded("Rosto"));
            App.Do("tap 10 10", "wait 0.1");
            // Any tap unloads Rosto and leaves Demo loaded.
            Assert.False(App.Loaded("Rosto"));
            Assert.True(App.Loaded("Demo"));
        }

        [Fact]
        public void ScrollListFillsRowsWithTheirIndex()
        {
            App.Start(12);
            // Exactly four rows exist, Row 0 to Row 3, each showing its own index.
            for (int i = 0; i < 4; i++) Assert.Equal(i.ToString(), App.Find("Row " + i).GetComponentInChildren<Text>().text);
            Assert.Null(App.Find("Row 4"));
            App.Do("click BtnBack", "wait 0.1");
            Assert.True(App.Loaded("SampleScene"));
        }

        [Fact]
        public void ReportCountsTheLog()
        {
            string dir = Directory.CreateTempSubdirectory("report").FullName;
            Directory.SetCurrentDirectory(dir);
            Directory.CreateDirectory("C:/Users/sampleuser/Documents/Aqui");
            File.WriteAllText("C:/Users/sampleuser/Documents/logClient.txt",
                "POST /api/users/authUser\nPOST /api/classes/insert\nPOST /api/classes/insertmaterial\r\nPOST /api/classescontent/insert\nPOST /api/users/authUser\n");
            App.Start(13);
            Assert.Equal("Logins: 2\nCadastro de aulas: 2\nCadastro de materiais de aula: 1\nConteudo de aulas: 1",
                File.ReadAllText("C:/Users/sampleuser/Documents/Aqui/relatorioclient.txt"));
        }

        [Fact]
        public void ShellScriptRunsFromTheAssetsFolder()
        {
            string assets = Directory.CreateTempSubdirectory("assets").FullName;
            string script = Path.Combine(assets, "arquivoteste.sh");
            File.WriteAllText(script, "#!/bin/sh\necho ran > ran.txt\n");
            // The mode 0b111_101_101 is 755 in octal, which makes the script executable.
            File.SetUnixFileMode(script, (UnixFileMode)0b111_101_101);
            App.Start(4, ("STANDIN_ASSETS", assets));
            App.Do("click BtnRunShell");
            string ran = Path.Combine(assets, "ran.txt");
            string Ran() => File.Exists(ran) ? File.ReadAllText(ran) : "";
            // Polls every 100 ms for up to 50 tries, about five seconds, until the output file
            // holds "ran\n".
            for (int i = 0; i < 50 && Ran() != "ran\n"; i++) System.Threading.Thread.Sleep(100); // the script runs on its own
            Assert.Equal("ran\n", Ran());
        }
    }
}
