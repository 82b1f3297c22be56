// A stand-in for Facebook's Graph API, for the tests: not Facebook's code, only the two calls that
// PostService.PublishToFacebookPage makes, answered by an HttpListener on 127.0.0.1.
// GET {page}?fields=access_token with the user token it was made with gives the page's token;
// POST {page}/feed with that page token keeps the post and answers its id; anything else is refused with 400.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Web;

public sealed class FacebookGraphStub : IDisposable
{
    readonly HttpListener _Listener = new HttpListener();
    readonly string _PageId;
    readonly string _UserAccessToken;
    readonly string _PageAccessToken = Guid.NewGuid().ToString("N");

    public string Url { get; }
    public ConcurrentQueue<(string Message, string Link)> Feed { get; } = new();

    public FacebookGraphStub(int port, string pageId, string userAccessToken)
    {
        _PageId = pageId;
        _UserAccessToken = userAccessToken;
        Url = $"http://127.0.0.1:{port}/";
        _Listener.Prefixes.Add(Url);
        _Listener.Start();
        Task.Run(Serve);
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = _Listener.GetContext();
            }
            catch (Exception) when (!_Listener.IsListening)
            {
                return;
            }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var fields = request.HttpMethod == "POST" ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd()) : request.QueryString;
        var call = $"{request.HttpMethod} {request.Url.AbsolutePath.Trim('/')}";
        string answer;
        if (call == $"GET {_PageId}" && fields["fields"] == "access_token" && fields["access_token"] == _UserAccessToken)
        {
            answer = $"{{\"access_token\":\"{_PageAccessToken}\",\"id\":\"{_PageId}\"}}";
        }
        else if (call == $"POST {_PageId}/feed" && fields["access_token"] == _PageAccessToken)
        {
            Feed.Enqueue((fields["message"], fields["link"]));
            answer = $"{{\"id\":\"{_PageId}_{Feed.Count}\"}}";
        }
        else
        {
            context.Response.StatusCode = 400;
            answer = "{\"error\":{\"message\":\"Invalid OAuth access token.\",\"type\":\"OAuthException\",\"code\":190}}";
        }
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
        context.Response.Close();
    }

    public void Dispose() => _Listener.Close();
}
