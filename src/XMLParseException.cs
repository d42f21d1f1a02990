using System;


/// <summary>
/// Custom exception class for reporting errors during loading of an XML definition file.
/// </summary>
public class XMLParseException: System.SystemException {
    	/// <summary>
	/// The default line number to report when a parse error referred to but the line number is not available.
	/// </summary>
	public static readonly int NO_LINE = -1;

	/// <summary>
	/// The XML line number (1-based) at which the error was detected in the file.
	/// </summary>
	private int lineNr;	

	/// <summary>
	/// Constructor to report errors in parsing of the overall XML definition.
	/// </summary>
	/// <param name="message">
	/// A <see cref="System.String"/>, A message (usually a description of the failure and reason for raising this exception).
	/// </param>
	public XMLParseException(string name, string message): base("XML Parse Exception during parsing of " + (name == null ? "the XML definition" : "a " + name + " element" ) + ": " + message) {
		// NO_LINE marks that this constructor had no position to report.
		this.lineNr = NO_LINE;
	}

	/// <summary>
	/// Constructor to report errors in parsing of an XML element.
	/// </summary>
	/// <param name="message">
	/// A <see cref="System.String"/>, A message (usually a description of the failure and reason for raising this exception).
	/// </param>
	public XMLParseException(string name, int lineNr, string message): base("XML Parse Exception during parsing of " + (name == null ? "the XML definition" : "a " + name + " element" ) + " at line " + lineNr + ": " + message) {
		// For name "app", line 12 and message "bad tag" the text reads "XML Parse Exception during
		// parsing of a app element at line 12: bad tag"; a null name gives "the XML definition"
		// instead.
		this.lineNr = lineNr;
	}

	/// <summary>
	/// Gets the line number (1-based) at which this error occurred in the XML file or NO_LINE if not available for this exception instance.
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int getLineNr()
	{
		// This is NO_LINE (-1) when the two-argument constructor built the exception.
		return lineNr;
	}
	

}
