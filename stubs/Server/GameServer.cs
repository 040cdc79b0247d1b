// Stands in for the game's web server: answers the game's requests over HTTP on 127.0.0.1, routing on the file name.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

// Usable in-process: new GameServer(port, dataFolder).Start(), then Stop().
// The store is kept in <dataFolder>/server.
public class GameServer
{
    private int port;
    private ServerStore store;
    private HttpListener listener;
    private Thread listenThread;

    // One line per request goes here; set to TextWriter.Null for quiet.
    public TextWriter Log = Console.Out;

    public GameServer(int port, string dataFolder)
    {
        this.port = port;
        this.store = new ServerStore(Path.Combine(dataFolder, "server"));
    }

    public string BaseUrl { get { return "http://127.0.0.1:" + port + "/"; } }
    public string StoreFolder { get { return store.Folder; } }


    public void Start()
    {
        store.SeedMotd(BaseUrl);

        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();

        listenThread = new Thread(Listen);
        listenThread.IsBackground = true;
        listenThread.Start();
    }


    public void Stop()
    {
        if (listener == null)
        {
            return;
        }
        listener.Close();
        listenThread.Join();
        listener = null;
    }


    private void Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
        }
    }


    private void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string[] segments = request.Url.Segments;
        string fileName = Uri.UnescapeDataString(segments[segments.Length - 1]);

        Reply reply;
        try
        {
            if (request.HttpMethod != "GET" && request.HttpMethod != "POST")
            {
                reply = new Reply(405, "text/plain", "Method " + request.HttpMethod + " is not allowed.");
            }
            else
            {
                reply = Route(fileName, FormFields.Read(request));
            }
        }
        catch (Exception e)
        {
            reply = new Reply(500, "text/plain", e.GetType().Name + ": " + e.Message);
        }

        try
        {
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength64 = reply.Body.Length;
            context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            reply = new Reply(reply.Status, "text/plain", "reply not sent: " + e.Message);
        }

        lock (Log)
        {
            Log.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " " + reply.Status);
        }
    }


    private Reply Route(string fileName, FormFields form)
    {
        switch (fileName)
        {
            case "check_login.php":
                return Xml(store.CheckLogin(form.Get("form_username"), form.Get("form_password")));

            case "create_user.php":
                return Xml(store.CreateUser(form));

            case "upload_level.php":
                return Xml(store.UploadLevel(form.Get("form_username"), form.Get("form_password"),
                    form.Get("form_levelTitle"), form.Get("form_levelPublished") == "Yes", form.GetBytes("form_levelFile")));

            case "level_list.php":
                return Xml(store.LevelList());

            case "editable_level_list.php":
                return Xml(store.EditableLevelList(form.Get("form_username"), form.Get("form_password")));

            case "send_level_time.php":
                return Xml(store.SendLevelTime(form.Get("form_facebookId"), form.Get("form_levelId"), form.Get("form_levelTime")));

            case "fetch_high_scores.php":
                return Xml(store.FetchHighScores(form.Get("form_levelId"), form.Get("form_friendList")));
        }

        if (fileName.EndsWith("-motd.xml", StringComparison.Ordinal))
        {
            return FileOrNotFound(store.ReadMotd(), fileName);
        }
        if (fileName.EndsWith(".level", StringComparison.Ordinal))
        {
            return FileOrNotFound(store.ReadLevel(fileName.Substring(0, fileName.Length - ".level".Length)), fileName);
        }
        return NotFound(fileName);
    }


    private static Reply Xml(XElement root)
    {
        return new Reply(200, "text/xml; charset=utf-8", root.ToString(SaveOptions.DisableFormatting));
    }


    private static Reply FileOrNotFound(byte[] contents, string fileName)
    {
        return contents == null ? NotFound(fileName) : new Reply(200, "text/xml", contents);
    }


    private static Reply NotFound(string fileName)
    {
        return new Reply(404, "text/plain", "Not found: " + fileName);
    }


    private class Reply
    {
        public int Status;
        public string ContentType;
        public byte[] Body;

        public Reply(int status, string contentType, byte[] body)
        {
            Status = status;
            ContentType = contentType;
            Body = body;
        }

        public Reply(int status, string contentType, string text)
            : this(status, contentType, new UTF8Encoding(false).GetBytes(text))
        {
        }
    }
}
