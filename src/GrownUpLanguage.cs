using System;

/// <summary>
/// The for-parents texts of one language in the downloaded JSON. A struct, so a language that is
/// missing comes back from FirstOrDefault with a null Content (GrownUps.ApplyText).
/// </summary>
[Serializable]
public struct GrownUpLanguage
{
	public string Language;
	public string Title;
	public string Content;
	public string Content2;
	public string Footer;
}
