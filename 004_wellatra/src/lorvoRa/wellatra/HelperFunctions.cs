using System;
using System.IO;
using System.Text;

namespace lorvoRa.wellatra
{
  /// <summary>
  /// Small helpers shared by the wellatra parts (only the members that 004 calls)
  /// </summary>
  public static class HelperFunctions
  {
    /// <summary>
    /// Encodes a text as the 3-digit decimal codes of its ANSI bytes ("\" → "092"), the form paths and texts are stored in
    /// </summary>
    public static string AlphaToTextID(string Text)
    {
      StringBuilder result = new StringBuilder();
      foreach (byte b in Encoding.Default.GetBytes(Text ?? "")) result.Append(b.ToString("D3"));
      return result.ToString();
    }

    /// <summary>
    /// Decodes 3-digit decimal byte codes back into the text; throws FormatException (OverflowException for a code above 255) on other input
    /// </summary>
    public static string TextIDToAlpha(string TextId)
    {
      if (string.IsNullOrEmpty(TextId)) return "";
      if (TextId.Length % 3 != 0) throw new FormatException("Not a text id: " + TextId);
      byte[] result = new byte[TextId.Length / 3];
      for (int i = 0; i < TextId.Length; i += 3) result[i / 3] = byte.Parse(TextId.Substring(i, 3));
      return Encoding.Default.GetString(result);
    }

    public static void CopyStream(Stream Source, Stream Target)
    {
      const int bufSize = 0x1000;
      byte[] buf = new byte[bufSize];
      int bytesRead = 0;
      while ((bytesRead = Source.Read(buf, 0, bufSize)) > 0)
        Target.Write(buf, 0, bytesRead);
    }

    /// <summary>
    /// Removes every occurrence of a character
    /// </summary>
    public static string TrimText(string Text, char Remove)
    {
      return (Text ?? "").Replace(Remove.ToString(), "");
    }

    /// <summary>
    /// Removes the characters a file name must not hold
    /// </summary>
    public static string TrimPath(string FileName)
    {
      return string.Concat((FileName ?? "").Split(Path.GetInvalidFileNameChars()));
    }

    /// <summary>
    /// Cleans a cash-desk id: no outer blanks, no '_' (the separator of the RKSV receipt code)
    /// </summary>
    public static string TrimId(string Id)
    {
      return TrimText((Id ?? "").Trim(), '_');
    }
  }
}
