using System.Collections.Generic;
using System.IO;
using System.Text;

// CSV (RFC 4180 style): comma separated, fields in "..." may hold commas, line breaks and "" for a quote.
public class CsvParser
{
    public string[][] Parse(TextReader reader)
    {
        var rows = new List<string[]>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool inQuotes = false;
        bool rowHasData = false;

        int c;
        while ((c = reader.Read()) != -1)
        {
            char ch = (char)c;
            if (inQuotes)
            {
                if (ch == '"')
                {
                    if (reader.Peek() == '"')
                    {
                        reader.Read();
                        field.Append('"');
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    field.Append(ch);
                }
                continue;
            }

            switch (ch)
            {
                case '"':
                    inQuotes = true;
                    rowHasData = true;
                    break;
                case ',':
                    row.Add(field.ToString());
                    field.Length = 0;
                    rowHasData = true;
                    break;
                case '\r':
                    break;
                case '\n':
                    row.Add(field.ToString());
                    field.Length = 0;
                    rows.Add(row.ToArray());
                    row.Clear();
                    rowHasData = false;
                    break;
                default:
                    field.Append(ch);
                    rowHasData = true;
                    break;
            }
        }

        // last line without a line break
        if (rowHasData)
        {
            row.Add(field.ToString());
            rows.Add(row.ToArray());
        }

        return rows.ToArray();
    }
}
