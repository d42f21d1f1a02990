/*
 * Loads two kinds of XML definitions from disk and copies values into public fields: a
 * rate-the-app block of title, content and per-store review URLs, and a cross-promotion listing of
 * app covers, titles and links. Both entry methods read the whole file as text, parse it into an
 * XMLElement tree and act only when the root element is named data. The listing parse appends to
 * three parallel lists and to a running count of apps in the group titled Fun for All, and nothing
 * here clears them between calls.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XMLParser
{
    /// <summary>
    /// Counts app entries gathered from groups whose title attribute is exactly Fun for All, and
    /// keeps growing across every ParseLinks call.
    /// </summary>
    public int howManyFunForAllApps = 0;
    public string grownUpsTitle;
    public string grownUpsContent;
    public string grownUpsIOS;
    public string grownUpsGoogle;
    public string grownUpsAmazon;
    public string grownUpsWP8; 

    public string moreAppsLink = string.Empty;

    /// <summary>
    /// images, imageTitles and imageLinks always grow together by one item per entry, so the same
    /// index in each describes one entry.
    /// </summary>
    public List<string> images = new List<string>();
    public List<string> imageTitles = new List<string>();
    public List<string> imageLinks = new List<string>();

    public XMLParser()
    {

    }
    
    /// <summary>
    /// File.ReadAllText throws if the path cannot be read, and that exception reaches the caller of
    /// either parse method.
    /// </summary>
    private string ReadFile(string xmlFileName)
    {
        
        string readData = string.Empty;
        readData = File.ReadAllText(xmlFileName);
		return readData;
		
    }

    /// <summary>
    /// Method for Grown Ups XML - parses URL`s for Rate This App
    /// </summary>
    public void ParseForGrownUps(string xmlFileName)
    {
        StringReader tr = null;

        XMLElement data = new XMLElement();
        string tmpXMLstring = ReadFile(xmlFileName);

        tr = new StringReader(tmpXMLstring);
        data.parseFromReader(tr);

        // Any other root name leaves all six grownUps fields as they were.
        if (data.getName().Equals("data"))
        {
            // Each value comes from a direct child of the root; a missing child yields an empty
            // string, and among duplicates the last one wins.
            string title = GetXMLValueInChild(data, "title");
            string content = GetXMLValueInChild(data, "content");
            string url_ios = GetXMLValueInChild(data, "review_url_ios");
            string url_google = GetXMLValueInChild(data, "review_url_google");
            string url_amazon = GetXMLValueInChild(data, "review_url_amazon");
            string url_wp8 = GetXMLValueInChild(data, "review_url_wp8");

            grownUpsTitle = title;
            grownUpsContent = content;
            grownUpsIOS = url_ios;
            grownUpsGoogle = url_google;
            grownUpsAmazon = url_amazon;
            grownUpsWP8 = url_wp8;
        }
    }

    /// <summary>
    /// Method for parseLinks - cross-promoting other apps XML
    /// Gathers links from XML file for cross-promoting other apps
    /// </summary>
    public void ParseLinks(string xmlFileName)
    {
        StringReader tr = null;       

        XMLElement data = new XMLElement();
        string tmpXMLstring = ReadFile(xmlFileName);

        tr = new StringReader(tmpXMLstring);
        data.parseFromReader(tr);
        
        if (data.getName().Equals("data"))
        {
            XMLElement minibanner = FindNode(data, "minibaner");
            // The minibaner content gates the whole listing: when it is empty, neither
            // moreAppsLink nor the lists change.
            if (!minibanner.getContent().Equals(string.Empty))
            {
                moreAppsLink = minibanner.getContent();

                XMLElement moreApps = FindNode(data, "more_apps"); 
                XMLElement header = FindNode(moreApps, "header");
                string title = GetXMLValueInChild(header, "title");

                string cover_vertical = GetXMLValueInChild(header, "cover_vertical");
                string url = GetXMLValueInChild(header, "url");


                // The header entry is appended ahead of the app groups, so after a first call
                // index 0 of each list holds the header's cover_vertical, title and url.
                images.Add(cover_vertical);
                imageTitles.Add(title);
                imageLinks.Add(url);

                // for all SHORT APPS
                List<XMLElement> xmlShortAppList = FindNodes(moreApps, "apps");
                foreach (XMLElement appGroupElem in xmlShortAppList)
                {
                    string appTitle = GetXMLAttribute(appGroupElem, "title");
                    // Groups are matched by exact, case-sensitive title; for example, a Fun for
                    // All group with three app children adds three list entries and raises the
                    // counter by three.
                    if (appTitle.Equals("Fun for All"))
                    {
                        GatherAppInfo(appGroupElem, true);
                    }
                    else
                    {
                        GatherAppInfo(appGroupElem, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each app child contributes one aligned entry from its first title, cover and url children; a
    /// missing child goes through FindNode's fallback element instead of stopping the loop.
    /// </summary>
    private void GatherAppInfo(XMLElement appGroupElem, bool funForAllApp)
    {
        string title;
        string cover;
        string url; 

        List<XMLElement> xmlAppList = FindNodes(appGroupElem, "app");
        foreach (XMLElement appElem in xmlAppList)
        {
            XMLElement titleElem = FindNode(appElem, "title");
            title = titleElem.getContent();
            XMLElement coverElem = FindNode(appElem, "cover");
            cover = coverElem.getContent();
            XMLElement urlElem = FindNode(appElem, "url");
            url = urlElem.getContent();
           
            images.Add(cover);
            imageTitles.Add(title);
            imageLinks.Add(url);
            
            if (funForAllApp)
            {
                howManyFunForAllApps++;
            }
        }
    }

    /// <summary>
    /// Returns the first direct child with the tag, or an empty element when none has it, so a
    /// missing node reads as empty content.
    /// </summary>
    private XMLElement FindNode(XMLElement parentXML, string tag)
    {
        XMLElement child = null;
        IEnumerator enumChildren = parentXML.enumerateChildren();
        while (enumChildren.MoveNext())
        {
            child = (XMLElement)enumChildren.Current;
            if (child.getName().Equals(tag))
            {
                return child;
            }
        }
        return new XMLElement();
    }

    /// <summary>
    /// Unlike FindNode, this collects every direct child with the tag in document order and returns
    /// an empty list when none match.
    /// </summary>
    private List<XMLElement> FindNodes(XMLElement parentXML, string tag)
    {
        List<XMLElement> children = new List<XMLElement>();
        XMLElement child = null;
        IEnumerator enumChildren = parentXML.enumerateChildren();
        while (enumChildren.MoveNext())
        {
            child = (XMLElement)enumChildren.Current;
            if (child.getName().Equals(tag))
            {
                children.Add(child);
            }
        }
        return children;
    }

    /// <summary>
    /// Method for parsing certain attributes from XML
    /// </summary>
    private string GetXMLAttribute(XMLElement xml, string attribute)
    {
        string returnString = string.Empty;

        // The cast result replaces the initial value, so that value is not a fallback for a
        // missing attribute.
        returnString = (string)xml.getAttribute(attribute);

        return returnString;
    }

    private string GetXMLAttributeInChild(XMLElement xml, string childTag, string attribute)
    {
        string returnString = string.Empty;

        ArrayList children = xml.getChildren();
        // The loop does not stop at a match, so the last direct child named childTag decides the
        // result.
        foreach (XMLElement child in children)
        {
            if (child.getName().Equals(childTag))
            {
                returnString = (string)child.getAttribute(attribute);
            }
        }

        return returnString;
    }

    /// <summary>
    /// Only direct children are scanned; with no match, the empty initial value is returned.
    /// </summary>
    private string GetXMLValueInChild(XMLElement xml, string childTag)
    {
        string returnString = string.Empty;

        ArrayList children = xml.getChildren();
        foreach (XMLElement child in children)
        {
            if (child.getName().Equals(childTag))
            {
                returnString = child.getContent();
            }
        }

        return returnString;
    }
}
