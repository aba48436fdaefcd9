using UnityEngine;

/// <summary>
/// Serializable so each sign's title and description can be filled in the Inspector.
/// </summary>
[System.Serializable]
public class Gamification_GameInfo
{
    public string gameTitle; //TITULO DO JOGO
    public string gameDescription; //DESCRIÇÃO DO JOGO
}
