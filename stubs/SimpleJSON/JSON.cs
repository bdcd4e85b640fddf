// Stand-in for SimpleJSON (the project's extended build): the JSON entry point and the text parser behind it.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>Same as <see cref="JSONNode.Parse"/>: null for blank or invalid text (invalid text logs an error naming inName).</summary>
		public static JSONNode Parse(string inText, string inName = null)
		{
			return JSONParser.Parse(inText, inName);
		}
	}

	/// <summary>Recursive-descent reader of JSON text (RFC 8259) into JSONClass/JSONArray/JSONData/JSONNull.</summary>
	internal class JSONParser
	{
		private readonly string _Text;
		private int _Position;

		private JSONParser(string inText)
		{
			_Text = inText;
		}

		internal static JSONNode Parse(string inText, string inName)
		{
			if (string.IsNullOrWhiteSpace(inText)) return null;
			JSONParser parser = new JSONParser(inText);
			try
			{
				JSONNode root = parser.ReadValue();
				parser.SkipWhitespace();
				if (parser._Position < inText.Length) throw parser.Error("unexpected text after the value");
				return root;
			}
			catch (FormatException e)
			{
				UnityEngine.Debug.LogError("JSON parse error in " + (inName ?? "JSON text") + ": " + e.Message);
				return null;
			}
		}

		private JSONNode ReadValue()
		{
			SkipWhitespace();
			if (_Position >= _Text.Length) throw Error("unexpected end of text");
			char c = _Text[_Position];
			switch (c)
			{
				case '{': return ReadObject();
				case '[': return ReadArray();
				case '"': return new JSONData(ReadString(), true);
				case 't': ReadWord("true"); return new JSONData("true", false);
				case 'f': ReadWord("false"); return new JSONData("false", false);
				case 'n': ReadWord("null"); return new JSONNull();
			}
			if (c == '-' || (c >= '0' && c <= '9')) return new JSONData(ReadNumber(), false);
			throw Error("unexpected character '" + c + "'");
		}

		private JSONClass ReadObject()
		{
			JSONClass result = new JSONClass();
			_Position++;
			SkipWhitespace();
			if (TryTake('}')) return result;
			do
			{
				SkipWhitespace();
				if (_Position >= _Text.Length || _Text[_Position] != '"') throw Error("expected a key string");
				string key = ReadString();
				SkipWhitespace();
				if (!TryTake(':')) throw Error("expected ':'");
				result[key] = ReadValue();
				SkipWhitespace();
			}
			while (TryTake(','));
			if (!TryTake('}')) throw Error("expected ',' or '}'");
			return result;
		}

		private JSONArray ReadArray()
		{
			JSONArray result = new JSONArray();
			_Position++;
			SkipWhitespace();
			if (TryTake(']')) return result;
			do
			{
				result.Add(ReadValue());
				SkipWhitespace();
			}
			while (TryTake(','));
			if (!TryTake(']')) throw Error("expected ',' or ']'");
			return result;
		}

		private string ReadString()
		{
			StringBuilder builder = new StringBuilder();
			_Position++;
			while (true)
			{
				if (_Position >= _Text.Length) throw Error("unterminated string");
				char c = _Text[_Position++];
				if (c == '"') return builder.ToString();
				if (c != '\\')
				{
					builder.Append(c);
					continue;
				}
				if (_Position >= _Text.Length) throw Error("unterminated string");
				char escaped = _Text[_Position++];
				switch (escaped)
				{
					case '"': builder.Append('"'); break;
					case '\\': builder.Append('\\'); break;
					case '/': builder.Append('/'); break;
					case 'b': builder.Append('\b'); break;
					case 'f': builder.Append('\f'); break;
					case 'n': builder.Append('\n'); break;
					case 'r': builder.Append('\r'); break;
					case 't': builder.Append('\t'); break;
					case 'u':
						int code;
						if (_Position + 4 > _Text.Length
							|| !int.TryParse(_Text.Substring(_Position, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
						{
							throw Error("bad \\u escape");
						}
						builder.Append((char)code);
						_Position += 4;
						break;
					default: throw Error("bad escape '\\" + escaped + "'");
				}
			}
		}

		/// <summary>A JSON number, returned as its text.</summary>
		private string ReadNumber()
		{
			int start = _Position;
			TryTake('-');
			if (!TryTake('0')) RequireDigits();
			if (TryTake('.')) RequireDigits();
			if (TryTake('e') || TryTake('E'))
			{
				if (!TryTake('+')) TryTake('-');
				RequireDigits();
			}
			return _Text.Substring(start, _Position - start);
		}

		private void RequireDigits()
		{
			int start = _Position;
			while (_Position < _Text.Length && _Text[_Position] >= '0' && _Text[_Position] <= '9') _Position++;
			if (_Position == start) throw Error("expected a digit");
		}

		private void ReadWord(string inWord)
		{
			if (string.CompareOrdinal(_Text, _Position, inWord, 0, inWord.Length) != 0) throw Error("expected '" + inWord + "'");
			_Position += inWord.Length;
		}

		private bool TryTake(char inChar)
		{
			if (_Position < _Text.Length && _Text[_Position] == inChar)
			{
				_Position++;
				return true;
			}
			return false;
		}

		/// <summary>Skips whitespace, and a byte-order mark left at the start of a file.</summary>
		private void SkipWhitespace()
		{
			while (_Position < _Text.Length && (char.IsWhiteSpace(_Text[_Position]) || _Text[_Position] == '\uFEFF')) _Position++;
		}

		private FormatException Error(string inMessage)
		{
			return new FormatException(inMessage + " at character " + _Position);
		}
	}
}
