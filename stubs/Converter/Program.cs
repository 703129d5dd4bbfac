// Stand-in for the product's media converter (not in the tree). It takes the job record file
// named by its argument, finds the media description in it (the MediaInfo XML the settings program
// writes) and "converts" the source file it names by copying it beside the record. It exits 0 when
// done, 1 when the record or the source can't be read.
using System;
using System.IO;
using System.Xml;

static class Program
{
    static int Main(string[] args)
    {
        try
        {
            string record = args[0];
            var document = new XmlDocument { XmlResolver = null };
            document.Load(record);
            foreach (XmlNode node in document.SelectNodes("//*"))
            {
                if (!node.InnerText.StartsWith("<MediaInfo"))
                    continue;
                var media = new XmlDocument { XmlResolver = null };
                media.LoadXml(node.InnerText);
                string source = media.DocumentElement.GetAttribute("Path");
                File.Copy(source, Path.Combine(Path.GetDirectoryName(Path.GetFullPath(record)), Path.GetFileName(source) + ".converted"), true);
                return 0;
            }
            return 1;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }
}
