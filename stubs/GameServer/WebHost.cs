// Part of the stand-in of the game server: the publisher's web host that the banner and offerwall picture URLs point at.
// Serves the files of www/ beside the program (blank placeholder art) over HTTP at the data file's "web" prefix.
using System;
using System.IO;
using System.Net;
using System.Threading;

static class WebHost
{
    public static void Start(string prefix, string root)
    {
        var l = new HttpListener();
        l.Prefixes.Add(prefix);
        l.Start();
        new Thread(() => { while (true) try { Serve(l.GetContext(), Path.GetFullPath(root)); } catch (Exception) { } }) { IsBackground = true }.Start();
    }

    static void Serve(HttpListenerContext ctx, string root)
    {
        string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
        Program.Log("> GET " + ctx.Request.Url.AbsolutePath);
        if (path.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(path))
        {
            byte[] b = File.ReadAllBytes(path);
            ctx.Response.ContentType = "image/png";
            ctx.Response.OutputStream.Write(b, 0, b.Length);
        }
        else ctx.Response.StatusCode = 404;
        ctx.Response.Close();
    }
}
