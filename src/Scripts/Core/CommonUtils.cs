/*
 * Enum helpers: case-insensitive parsing from a string, which throws as Enum.Parse does on an
 * unknown name, and conversion to a string with optional lowercasing that returns null for null.
 */
using System;

namespace BrataRen.Framework.Core
{
	public static class CommonUtils
	{
		// a wrapper for Enum.Parse because that doesn't support generics.
		public static T ParseEnum<T>(string i_strValue)
		{
			return (T)Enum.Parse(typeof(T), i_strValue, true);
		}

		public static string EnumToString(System.Enum i_enum, bool i_toLower = false)
		{
			string returnVal = null;

			if (i_enum != null)
			{
				if (!i_toLower)
				{
					returnVal = i_enum.ToString();
				}
				else
				{
					returnVal = i_enum.ToString().ToLower();
				}
			}

			return returnVal;
		}
	}
}
