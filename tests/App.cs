// Test helpers: each test starts the app afresh from a scene of the example, with its own data folder and
// settings, and the stand-in server running in-process on 127.0.0.1.
using System;
using System.IO;
using System.Linq;
using Example;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class App
    {
        static readonly string[] SettingNames =
            { "STANDIN_ASSETS", "STANDIN_MICS", "STANDIN_MIC_WAV", "STANDIN_CAMERA", "STANDIN_INTENT", "STANDIN_INTENT_SCREEN", "STANDIN_APPS", "STANDIN_BATTERY", "STANDIN_OFFLINE" };
        static Microsoft.AspNetCore.Builder.WebApplication server;

        public static string Data => Environment.GetEnvironmentVariable("STANDIN_DATA");

        /// <summary>Fresh data folder and settings, the server up, then the app from the given build index.</summary>
        public static void Start(int buildIndex, params (string name, string value)[] settings)
        {
            server ??= StandInServer.ServerApp.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("STANDIN_SERVER", server.Urls.First());
            Environment.SetEnvironmentVariable("STANDIN_DATA", Directory.CreateTempSubdirectory("robot").FullName);
            foreach (string n in SettingNames) Environment.SetEnvironmentVariable(n, null);
            foreach (var (n, v) in settings) Environment.SetEnvironmentVariable(n, v);
            Registry.RegisterAll();
            Engine.Boot(buildIndex);
            Engine.Run(0.1f);
        }

        /// <summary>From the start, logs in on the Login scene as a user of the stand-in server, then waits
        /// in the main menu (SampleScene) until its buttons are active.</summary>
        public static void LogIn(string user = "1001", string password = "secret", params (string name, string value)[] settings)
        {
            Start(0, settings);
            Do("type InputUsu " + user, "type InputSenha " + password, "click BtnLogin", "wait 1.5");
        }

        /// <summary>Clicks a main menu item (Conversation, Configs, EditIxneno, Gaming) and waits out the transition.</summary>
        public static void Open(string item) => Do("click " + item, "wait 2.5");

        /// <summary>A GET on the stand-in server with this session's token.</summary>
        public static string Server(string path)
        {
            var client = new System.Net.Http.HttpClient();
            client.DefaultRequestHeaders.Add("token", PlayerPrefs.GetString("token"));
            return client.GetStringAsync(Environment.GetEnvironmentVariable("STANDIN_SERVER") + path).Result;
        }

        public static void Do(params string[] commands) { foreach (string c in commands) Driver.Run(c); }
        public static GameObject Find(string name) => Driver.Find(name);
        public static T Get<T>(string name) => Find(name).GetComponent<T>();
        public static bool Loaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene) != null;
    }
}
