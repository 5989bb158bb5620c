/*
 * Splits a message into tokens separated by a configurable character ('|' by default), moving a
 * cursor forward with NextToken. A token wrapped in backticks may contain the separator, and \`
 * inside it stands for a backtick. GetText returns the unread remainder.
 */
using System;

using UnityEngine;



public class MSG_paser

{

	private string Text;



	private string Token;



	private int seek_old;



	private int seek_new;



	private char parser = '|';



	public MSG_paser(string text, int Seek = 0)

	{

		this.SetText(text, Seek);

	}



	public void SetText(string text, int Seek = 0)

	{

		this.Text = text.TrimEnd('\0');

		this.SetSeek(Seek);

	}



	/// <summary>
	/// "a|`x|y`|b" yields "a", then "x|y", then "b", then empty once seek_old is -1. A quoted token
	/// ends only at a backtick that has no backslash before it and is followed by the separator or
	/// the end of text.
	/// </summary>
	public string NextToken()

	{

		if (this.seek_old == -1)

		{

			return string.Empty;

		}

		bool isQuoted = false;

		if (this.seek_old + 1 < this.Text.Length && this.Text[this.seek_old] == '`')

		{

			int searchFrom = this.seek_old + 1;

			isQuoted = true;

			this.seek_old++;

			do

			{

				this.seek_new = this.Text.IndexOf('`', searchFrom);

				if (this.seek_new == -1)

				{

					break;

				}

				if (this.Text.Length > this.seek_new - 1 && this.Text[this.seek_new - 1] == '\\')

				{

					searchFrom = this.seek_new + 1;

				}

				else if (this.Text.Length - 1 == this.seek_new || (this.Text.Length > this.seek_new + 1 && this.Text[this.seek_new + 1] == this.parser))

				{

					this.seek_new++;

					break;

				}

				else

				{

					searchFrom = this.seek_new + 1;

				}

			}

			while (this.seek_new != -1);

		}

		else

		{

			this.seek_new = this.Text.IndexOf(this.parser, this.seek_old);

		}

		if (this.seek_new == -1)

		{

			this.Token = this.Text.Substring(this.seek_old);

			this.seek_old = -1;

		}

		else

		{

			if (isQuoted)

			{

				this.Token = this.Text.Substring(this.seek_old, this.seek_new - this.seek_old - 1).Replace("\\`", "`");

			}

			else

			{

				this.Token = this.Text.Substring(this.seek_old, this.seek_new - this.seek_old);

			}

			// seek_old moves just past the separator, or becomes -1 when nothing follows.
			this.seek_old = (this.seek_new < this.Text.Length) ? (this.seek_new + 1) : -1;

		}

		return this.Token;

	}



	public void Skip(int _skip_count)

	{

		if (_skip_count <= 0)

		{

			return;

		}

		for (int i = 0; i < _skip_count; i++)

		{

			this.NextToken();

		}

	}



	public void SetSeek(int index)

	{

		this.seek_new = this.seek_old = index;

	}



	/// <summary>
	/// After "12" is read from "12|abc|def", seek_new sits on the separator and this returns
	/// "abc|def".
	/// </summary>
	public string GetText()

	{

		if (this.Text.Length < this.seek_new + 1)

		{

			return string.Empty;

		}

		return this.Text.Substring(this.seek_new + 1);

	}



	public void SetParser(char _parser)

	{

		this.parser = _parser;

	}

}
