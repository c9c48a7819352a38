/*
 * Fills property placeholders in project files. GetProperties collects names from the text at
 * FilePath, and the other methods copy a file with each name's marker replaced by its value,
 * saving to a new temporary file whose path they return while the source is left as it was. Longer
 * names are always handled first, and FilePath must be set before any method except
 * RenameScreenName, which reads the path it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;

namespace TelriRa.CoDeSysDeviceTypePlugin.AutomationSolution
{
  public class XmlFileParser
  {
    public const string PropertySuffix = "_QXZ";
    /// <summary>
    /// The path to an xml file containing properties.
    /// </summary>
    public string FilePath { get; set; }

    public List<SolutionProperty> GetProperties()
    {
      // Takes the run of non-space characters after title=" on a line directly following a line
      // that ends in %s.
      const string propertyRegex = @"(?<=\%s\n^.*\btitle="")[^\s]+";
      var matches = Regex.Matches(File.ReadAllText(FilePath), propertyRegex, RegexOptions.Multiline).Cast<Match>();
      
      return matches.Select(m => m.Value).Distinct().Select(
          matchName =>
          new SolutionProperty
          {
              Name = matchName.Substring(0, matchName.Length - PropertySuffix.Length),
              Value = matchName.Substring(0, matchName.Length - PropertySuffix.Length)
          }).ToList();
    }

    private static string PreProcess(string text)
    {
      //Only with title. And we only want title = and not combinations like ReadOnlyTitle=.
      if (text.Contains(@" title="))
      {
        // Keeps only what follows the last space, e.g. "a title=x" becomes "title=x".
        var idx = text.LastIndexOf(' ');
        text = text.Substring(idx + 1, text.Length - idx - 1);
      }
      return text;
    }

    public string SetProperties(List<SolutionProperty> properties)
    {
      var document = XDocument.Load(FilePath);
      // Example: with names B and AB, AB%? is handled first; otherwise the text AB%? ends with B%?
      // and would become A plus B's value.
      foreach (var property in properties.OrderByDescending(x => x.Name.Length))
      {
        // Only leaf elements whose text starts or ends with the marker are rewritten; a marker
        // found only in the middle of the text stays.
        foreach (var element in document.Descendants().Where(
          d => !d.HasElements && (d.Value.StartsWith(property.Name + "%?") || d.Value.EndsWith(property.Name + "%?"))))
        {
          var replace = property.Name + "%?";
          var newValue = element.Value.Replace(replace, property.Value);
          element.Value = newValue;
        }
      }
      var tempFileName = System.IO.Path.GetTempFileName();
      document.Save(tempFileName);
      return tempFileName;
    }

    public string SetPropertiesInScreenXaml(IEnumerable<SolutionProperty> properties)
    {
      var fileString = File.ReadAllText(FilePath);

      foreach (var property in properties.OrderByDescending(x=>x.Name.Length))
      {
        fileString = fileString.Replace(property.Name + "%##", property.Value);
      }
      var tmpFileName = System.IO.Path.GetTempFileName();
      File.WriteAllText(tmpFileName, fileString);
      return tmpFileName;
    }

    public string ReplaceTextInFile(IEnumerable<SolutionProperty> properties)
    {
      var fileString = File.ReadAllText(FilePath);

      var tmpFileName = System.IO.Path.GetTempFileName();

      foreach (var property in properties.OrderByDescending(x => x.Name.Length))
      {
        // Because %## begins with %#, a Name%## marker here becomes the value followed by #.
        fileString = fileString.Replace(property.Name + "%#", property.Value);
      }

      File.WriteAllText(tmpFileName, fileString);

      return tmpFileName;
    }

    public string RenameScreenName(string screenNeoXamlPath, IEnumerable<SolutionProperty> properties)
    {
      var xDocument = XDocument.Load(screenNeoXamlPath);

      foreach (var property in properties.OrderByDescending(x => x.Name.Length))
      {
        var replace = property.Name + "%#";
        // Elements are picked if any attribute holds the marker, but only their Title attribute is
        // rewritten.
        foreach (var xElement in xDocument.Descendants().Where(d => d.Attributes().Any(attr => attr.Value.Contains(replace))))
        {
          var keys = new[] { "Title" };

          for (int i = 0; i < keys.Length; i++)
          {
            string key = keys[i];
            var attribute = xElement.Attribute(key);
            if (attribute != null)
            {
              attribute.Value = attribute.Value.Replace(replace, property.Value);
            }
          }
        }
      }

      string tmpPath = Path.GetTempFileName();
      xDocument.Save(tmpPath);

      return tmpPath;
    }
  }
}
