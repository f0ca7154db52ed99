using System;

/// <summary>
/// Language helpers for the language buttons.
/// </summary>
public static class LanguageUtils
{
	/// <summary>
	/// The real interface languages the build allows (None, Unspecified and All are not
	/// languages).
	/// </summary>
	public static int GetAllowedLanguagesCount()
	{
		int count = 0;
		foreach (Language language in Enum.GetValues(typeof(Language)))
		{
			if (language != Language.None && language != Language.Unspecified && language != Language.All && GlobalSetup.IsLanguageAllowed(language))
			{
				count++;
			}
		}
		return count;
	}
}

namespace Assets.Scripts.Common.Localization
{
}
