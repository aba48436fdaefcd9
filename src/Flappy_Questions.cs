/*
 * Shows a two-choice question when the player hits a box, freezing time until it is answered.
 * Questions are drawn at random from a working copy of the list, which is refilled before it runs
 * out. The correct text is remembered and compared with the text of the pressed button, and the
 * result goes to the spawner. Time is then ramped back to normal over two real seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Flappy_Questions : MonoBehaviour
{
    public static Flappy_Questions instance;

    [System.Serializable]
    public class Question
    {
        public string enunciado;

        public string rightOne;
        public string wrongOne;
    }

    public List<Question> questions;
    List<Question> questionsActual;

    public Text txtEnunciado;
    public Text txtBtn01;
    public Text txtBtn02;

    public GameObject objQuestion;

    string expectedAnswer;

    private void Awake()
    {
        instance = this;
        questionsActual = new List<Question>();
        SetQuestionList();
    }

    public void SetQuestionList()
    {
        
        questionsActual.Clear();
        questionsActual.AddRange(questions.ToArray());
    }

    public void ShowQuestion()
    {
        Time.timeScale = 0f;
        int rand = Random.Range(0, questionsActual.Count);
        objQuestion.SetActive(true);
        // The integer Random.Range excludes its upper bound, so this is a coin flip deciding which
        // button shows the right answer.
        if(Random.Range(0, 2) == 0)
        {
            txtBtn01.text = questionsActual[rand].rightOne;
            txtBtn02.text = questionsActual[rand].wrongOne;
        }
        else
        {
            txtBtn01.text = questionsActual[rand].wrongOne;
            txtBtn02.text = questionsActual[rand].rightOne;
        }
        txtEnunciado.text = questionsActual[rand].enunciado;
        expectedAnswer = questionsActual[rand].rightOne;
        questionsActual.RemoveAt(rand);
        // Refilling when one or zero remain keeps the list non-empty for the next draw. The
        // leftover question stays in the list, so with three questions the second draw leaves one
        // and the list grows to four.
        if (questionsActual.Count <= 1)
        {
            questionsActual.AddRange(questions.ToArray());
        }
    }

    public void AnswerThis(Text txt)
    {
        // The answer is judged by string equality between the pressed button's text and the stored
        // right answer.
        if(expectedAnswer == txt.text)
        {
            Flappy_Spawner.instance.AnswerQuestion(true);
        }
        else
        {
            Flappy_Spawner.instance.AnswerQuestion(false);
        }
        objQuestion.SetActive(false);
        StartCoroutine(ResetTimeScale());
    }

    IEnumerator ResetTimeScale()
    {
        float time = 0;
        // Uses unscaled time because the scale is 0 at this point. After one real second the scale
        // is 0.5, and after two it is set to 1.
        while(time < 2)
        {
            time += Time.unscaledDeltaTime;
            Time.timeScale = time / 2;
            yield return new WaitForEndOfFrame();
        }
        Time.timeScale = 1;
    }
}
