// Part of the stand-in of the game server: framing helpers, the client's field quoting and the chunk8 tag.
using System.Collections.Generic;
using System.Text;

static class Proto
{
    // Same as NetSocket.Chunk8; key = chunk key ^ ServerChunk.
    public static ushort Chunk8(string text, int key)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        if (bytes.Length == 0) return 0;
        int hash = key, shift = hash;
        for (int i = bytes.Length - 1; i >= 0; i--)
            hash ^= (int)bytes[i] << (shift += (int)bytes[i]) % 9;
        return (ushort)((hash << 1 & 65535) ^ hash >> 1 & 65535);
    }

    // Net_ST.CPC: backquote a field that holds | or `.
    public static string Q(string v)
    {
        if (v == null) return "";
        return v.Contains('`') || v.Contains('|') ? "`" + v.Replace("`", "\\`") + "`" : v;
    }

    // Splits fields the way MSG_paser.NextToken reads them.
    public static List<string> Fields(string text)
    {
        var r = new List<string>();
        int old = 0, nw;
        while (old != -1 && old <= text.Length)
        {
            bool quoted = false;
            if (old + 1 < text.Length && text[old] == '`')
            {
                int from = old + 1; quoted = true; old++;
                do
                {
                    nw = text.IndexOf('`', from);
                    if (nw == -1) break;
                    if (text[nw - 1] == '\\') from = nw + 1;
                    else if (text.Length - 1 == nw || text[nw + 1] == '|') { nw++; break; }
                    else from = nw + 1;
                } while (nw != -1);
            }
            else nw = text.IndexOf('|', old);
            if (nw == -1) { r.Add(text.Substring(old)); old = -1; }
            else
            {
                r.Add(quoted ? text.Substring(old, nw - old - 1).Replace("\\`", "`") : text.Substring(old, nw - old));
                old = nw + 1;
            }
        }
        return r;
    }

    // One log line per frame.
    public static string OneLine(string s) => s.Replace("\0", "").Replace("\r", "\\r").Replace("\n", "\\n");
}
