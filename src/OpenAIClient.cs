using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

/// <summary>
/// Scene singleton behind the terminal's Chat command: posts the typed message to an
/// OpenAI-style chat-completions server and hands the reply text back on the main thread.
/// apiKey stays empty until Chat_GetPermission accepts a password, and Chat refuses to post
/// without it.
/// </summary>
public class OpenAIClient : MonoBehaviour
{
    public static OpenAIClient Instance;

    /// <summary>
    /// The chat-completions endpoint; set it in the inspector to the server to use.
    /// </summary>
    public string ChatServerURL = "http://127.0.0.1:8090/v1/chat/completions";
    public string Model = "gpt-3.5-turbo";
    /// <summary>
    /// Seconds before a request is given up.
    /// </summary>
    public int TimeoutSeconds = 60;

    /// <summary>
    /// Sent as the Bearer token; set only by RegisterMyCommand.Chat_GetPermission.
    /// </summary>
    [HideInInspector]
    public string apiKey;

    /// <summary>
    /// Time of the last request, from posting until its reply came; read by the callback.
    /// </summary>
    public Stopwatch stopwatch = new Stopwatch();

    private static readonly HttpClient Client = new HttpClient();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Posts Message as a single user turn and calls OnResponse with the reply text, or with an
    /// "Error: ..." line when the server cannot be reached or answers with something else.
    /// </summary>
    public void PostMsg(string Message, Action<string> OnResponse)
    {
        StartCoroutine(PostBehaviour(Message, OnResponse));
    }

    IEnumerator PostBehaviour(string Message, Action<string> OnResponse)
    {
        JsonData userMsg = new JsonData();
        userMsg["role"] = "user";
        userMsg["content"] = Message;
        JsonData messages = new JsonData();
        messages.SetJsonType(JsonType.Array);
        messages.Add(userMsg);
        JsonData body = new JsonData();
        body["model"] = Model;
        body["messages"] = messages;

        stopwatch.Restart();
        Task<string> request = Send(body.ToJson());
        // The request runs on the thread pool; the coroutine waits for it so the callback runs
        // on the main thread.
        while (!request.IsCompleted)
        {
            yield return null;
        }
        stopwatch.Stop();

        OnResponse?.Invoke(request.IsFaulted ? "Error: " + request.Exception.GetBaseException().Message : request.Result);
    }

    async Task<string> Send(string Json)
    {
        using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, ChatServerURL))
        using (var cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(TimeoutSeconds)))
        {
            message.Headers.TryAddWithoutValidation("Authorization", "Bearer " + apiKey);
            message.Content = new StringContent(Json, Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = await Client.SendAsync(message, cancel.Token))
            {
                string text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    return "Error: HTTP " + (int)response.StatusCode + " " + text;
                }
                // The reply is choices[0].message.content of the chat-completions answer.
                JsonData data = JsonMapper.ToObject(text);
                return data["choices"][0]["message"]["content"].ToString();
            }
        }
    }
}
