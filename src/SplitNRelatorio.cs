/*
 * Reads a log file from a fixed path at start and counts the lines containing each of four request
 * paths. It then writes the four totals as labelled lines to a second fixed file.
 */
using System.IO;
using UnityEngine;

public class SplitNRelatorio : MonoBehaviour
{
    private string pathToFile = @"C:/Users/sampleuser/Documents/logClient.txt";
    private string saveFile = @"C:/Users/sampleuser/Documents/Aqui/relatorioclient.txt";


    void Start()
    {
        // Splitting on \n alone leaves any trailing \r on each line, which does not change the
        // Contains checks.
        string[] stringSeparators = new string[] { "\n" };
        // Both file calls run without a handler, so a missing input file or output folder raises
        // an exception from Start.
        string[] lines = File.ReadAllText(pathToFile).Split(stringSeparators, System.StringSplitOptions.None);
        int auths = 0;
        int creatingClass = 0;
        int creatingMaterial = 0;
        int creatingTopic = 0;
        // The four checks are independent, so one line can add to more than one total.
        foreach (string line in lines)
        {
            if (line.Contains("authUser"))
            {
                auths++;
            }
            if (line.Contains("classes/insert"))
            {
                creatingClass++;
            }
            if (line.Contains("classes/insertmaterial"))
            {
                creatingMaterial++;
            }
            if (line.Contains("classescontent/insert"))
            {
                creatingTopic++;
            }
        }
        File.WriteAllText(saveFile, "Logins: " + auths+ "\n" + "Cadastro de aulas: "+creatingClass+ "\n" + "Cadastro de materiais de aula: "+ creatingMaterial+"\n" + "Conteudo de aulas: "+ creatingTopic);
    }

    void Update()
    {
        
    }
}
