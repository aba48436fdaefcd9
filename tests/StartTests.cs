/*
 * Checks how the app routes at start and how it keeps a session. A deep-link screen is remembered
 * in Cena while going to Login. The account is written to login.txt and reused on the next boot,
 * and a refused account or a missing file sends the user back to Login. PlayerPrefs Logado, IDMat
 * and token carry the session across scenes and boots. Engine.Boot followed by Engine.Run restarts
 * scene 0 in place.
 */
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Start routing, login, logout and session expiry.</summary>
    public class StartTests
    {
        [Fact]
        public void NotLoggedInGoesToLoginKeepingTheDeepLinkScreen()
        {
            // A screen named in the link's query wins over the separate screen setting; when the
            // link names none, the setting's value is kept.
            App.Start(0, ("STANDIN_INTENT", "robot://open?x&screen=conversation"), ("STANDIN_INTENT_SCREEN", "games"));
            Assert.True(App.Loaded("Login"));
            Assert.Equal("conversation", PlayerPrefs.GetString("Cena"));

            App.Start(0, ("STANDIN_INTENT", "robot://open?other=1"), ("STANDIN_INTENT_SCREEN", "games"));
            Assert.Equal("games", PlayerPrefs.GetString("Cena"));
        }

        [Fact]
        public void RightPasswordWritesTheAccountRegistersTheRobotAndOpensTheMenu()
        {
            App.LogIn();
            Assert.True(App.Loaded("SampleScene"));
            Assert.False(App.Loaded("Login"));
            // The account line has six fields separated by semicolons. [7..] drops the first seven
            // characters of the server setting before comparing.
            Assert.Equal("escola.dbo.;1001;secret;" + System.Environment.GetEnvironmentVariable("STANDIN_SERVER")[7..] + ";7;1",
                File.ReadAllText(Path.Combine(App.Data, "login.txt")));
            Assert.Equal(1, PlayerPrefs.GetInt("Logado"));
            Assert.Equal(1001, PlayerPrefs.GetInt("IDMat"));
            Assert.Contains("\"micro\":\"0\"", App.Server("/api/robot/info/1001"));
            Assert.True(ReadingFile.canGo);

            // The next start logs in again with the stored account.
            string token = PlayerPrefs.GetString("token");
            // Booting again with the saved file reaches the menu within 0.2 s and stores a new
            // token.
            Engine.Boot(0);
            Engine.Run(0.2f);
            Assert.True(App.Loaded("SampleScene"));
            Assert.NotEqual(token, PlayerPrefs.GetString("token"));
        }

        [Fact]
        public void WrongOrEmptyPasswordShowsTheServersMessage()
        {
            App.Start(0);
            // Neither a wrong password nor empty fields leave Login, and no login.txt is written.
            App.Do("type InputUsu 1001", "type InputSenha nope", "click BtnLogin", "wait 0.5");
            Assert.Equal("Wrong user or password", App.Get<Text>("txtError").text);
            App.Do("type InputUsu", "type InputSenha", "click BtnLogin", "wait 0.5");
            Assert.Equal("Type your user and password", App.Get<Text>("txtError").text);
            Assert.True(App.Loaded("Login"));
            Assert.False(File.Exists(Path.Combine(App.Data, "login.txt")));
        }

        [Fact]
        public void RefusedStoredAccountGoesToLogin()
        {
            App.LogIn();
            // Changing the password in the file makes the server refuse it, so boot lands on Login
            // with Logado at 0.
            File.WriteAllText(Path.Combine(App.Data, "login.txt"), "escola.dbo.;1001;changed;127.0.0.1;7;1");
            Engine.Boot(0);
            Engine.Run(0.2f);
            Assert.True(App.Loaded("Login"));
            Assert.Equal(0, PlayerPrefs.GetInt("Logado"));
        }

        [Fact]
        public void LogOutGoesThroughLogOutToLogin()
        {
            App.LogIn();
            App.Do("click LogOut");
            Assert.True(App.Find("LogOutScreen").activeSelf);
            // No only hides the confirmation. Yes clears Logado at once, the menu camera is gone
            // by 2.6 s, and Login is loaded by 2.8 s.
            App.Do("click BtnLogOutNo");
            Assert.False(App.Find("LogOutScreen").activeSelf);
            App.Do("click LogOut", "click BtnLogOutYes");
            Assert.Equal(0, PlayerPrefs.GetInt("Logado"));
            App.Do("wait 2.6");
            Assert.Null(GameObject.Find("MainMenu Camera"));
            App.Do("wait 0.2");
            Assert.True(App.Loaded("Login"));
        }

        [Fact]
        public void PauseWithoutTheAccountFileLogsOut()
        {
            App.LogIn();
            App.Do("pause");
            // A pause with the account file present keeps the session; after the file is deleted,
            // the next pause logs out.
            Assert.Equal(1, PlayerPrefs.GetInt("Logado"));
            File.Delete(Path.Combine(App.Data, "login.txt"));
            App.Do("pause", "wait 3");
            Assert.True(App.Loaded("Login"));
        }

        [Fact]
        public void ExpiredSessionGoesBackToTheStart()
        {
            App.LogIn();
            // A stale token makes the customize request come back expired. The app then returns to
            // the menu holding a fresh token.
            PlayerPrefs.SetString("token", "stale");
            App.Open("EditIxneno");
            Assert.Contains(Engine.Log, l => l.Contains("\"status\":\"expired\""));
            Assert.True(App.Loaded("SampleScene"));
            Assert.NotEqual("stale", PlayerPrefs.GetString("token"));
        }
    }
}
