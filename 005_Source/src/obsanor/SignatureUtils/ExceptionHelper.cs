/*
 * Turns a numeric error code from the native layer into a .NET exception, using an optional
 * parameter name and message. The shorter overloads pass null for the strings they lack. Null and
 * empty strings count the same. Each known code picks an exception type, and in several cases a
 * parameter name outranks the message. Unknown codes give a plain Exception that includes the
 * code.
 */
using System;

namespace obsanor.SignatureUtils
{
	public class ExceptionHelper
	{
		internal static Exception CreateException(int nErrorId, string strParam, string strError)
		{
			switch (nErrorId)
			{
			// Maps to ArgumentNullException, whose constructor takes the parameter name first and
			// the message second.
			case -2147467261:
				if (!string.IsNullOrEmpty(strParam))
				{
					if (!string.IsNullOrEmpty(strError))
					{
						return new ArgumentNullException(strParam, strError);
					}
					return new ArgumentNullException(strParam);
				}
				return new ArgumentNullException();
			// ArgumentException takes the message first and the parameter name second, the reverse
			// of the null and out-of-range cases.
			case -2147024809:
				if (!string.IsNullOrEmpty(strParam))
				{
					if (!string.IsNullOrEmpty(strError))
					{
						return new ArgumentException(strError, strParam);
					}
					return new ArgumentException("An invalid value has been passed.", strParam);
				}
				return new ArgumentException();
			case 536870914:
				// When a parameter is named, strError is ignored.
				if (!string.IsNullOrEmpty(strParam))
				{
					return new Exception("The property " + strParam + " hasn't been set!");
				}
				if (!string.IsNullOrEmpty(strError))
				{
					return new Exception(strError);
				}
				return new Exception();
			case 536870915:
				if (!string.IsNullOrEmpty(strParam))
				{
					if (!string.IsNullOrEmpty(strError))
					{
						return new ArgumentOutOfRangeException(strParam, strError);
					}
					return new ArgumentOutOfRangeException(strParam);
				}
				return new ArgumentOutOfRangeException();
			// Ignores both strings and always gives the same license message.
			case -2147221230:
				return new Exception("This class can't be used because the license is invalid.");
			case -2147024882:
				if (!string.IsNullOrEmpty(strParam))
				{
					return new OutOfMemoryException("Could not create " + strParam + "!");
				}
				if (!string.IsNullOrEmpty(strError))
				{
					return new OutOfMemoryException(strError);
				}
				return new OutOfMemoryException();
			case 536870913:
				if (!string.IsNullOrEmpty(strError))
				{
					return new Exception(strError);
				}
				return new Exception("No signature points have been added.");
			// Example: code 5 with no strings gives "Error 5 occured."; adding strParam "x"
			// appends "\nParameter: x". Cases listed after default still match by value.
			default:
				if (string.IsNullOrEmpty(strError))
				{
					strError = $"Error {nErrorId} occured.";
				}
				if (!string.IsNullOrEmpty(strParam))
				{
					return new Exception(strError + "\nParameter: " + strParam);
				}
				return new Exception(strError);
			case 82:
				if (!string.IsNullOrEmpty(strParam))
				{
					return new Exception(strParam + " is an invalid path.");
				}
				if (!string.IsNullOrEmpty(strError))
				{
					return new Exception(strError);
				}
				return new Exception("An internal error occured.");
			case -2147418113:
				if (!string.IsNullOrEmpty(strError))
				{
					return new Exception(strError);
				}
				return new Exception("An internal error occured.");
			}
		}

		internal static Exception CreateException(int nErrorId, string strParam)
		{
			return CreateException(nErrorId, strParam, null);
		}

		internal static Exception CreateException(int nErrorId)
		{
			return CreateException(nErrorId, null, null);
		}
	}
}
