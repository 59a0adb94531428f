/*
 * Loads job definitions from XML files into a shared dictionary keyed by job code, building one
 * Job per job element with one Resource per child element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

namespace RalnoDor.Revit.Extentions.Export
{
    public class JobReader
    {
        /// <summary>
        /// Reads every .xml file in the Kodai subfolder of path. When a code appears in more than
        /// one file, the first file read keeps it, and GetFiles does not promise an order.
        /// </summary>
        public static void ReadJobFolder(Dictionary<string, Job> jobDic, string path)
        {
            DirectoryInfo di = new DirectoryInfo(Path.Combine(path, "Kodai"));
            foreach (FileInfo fi in di.GetFiles("*.xml"))
            {
                ReadJobFile(jobDic, fi.FullName);
            }
                  
        }

        public static void ReadJobFile(Dictionary<string, Job> jobDic, string fileName)
        {
            // Setting en-US makes double.Parse accept '.' as the decimal separator; the culture
            // stays set on the calling thread after return.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            XmlDocument xd = new XmlDocument();
            // A null resolver keeps the loader from fetching external DTDs or entities.
            xd.XmlResolver = null;
            xd.Load(fileName);

            foreach (XmlNode node in xd.SelectNodes("//job"))
            {
                Job job = new Job();

                // Every child node must carry type, norm, price, name, code and unit attributes;
                // otherwise the indexer returns null and .Value throws.
                foreach (XmlNode resourceNode in node.ChildNodes)
                {
                    Resource res = new Resource();
                    res.Type = int.Parse(resourceNode.Attributes["type"].Value);
                    res.Norm = double.Parse(resourceNode.Attributes["norm"].Value);
                    res.Price = double.Parse(resourceNode.Attributes["price"].Value);
                    res.Name = resourceNode.Attributes["name"].Value;
                    res.Code = resourceNode.Attributes["code"].Value;
                    res.Unit = resourceNode.Attributes["unit"].Value;
                    job.Resources.Add(res);
                }

                job.Code = node.Attributes["code"].Value;
                job.Unit = node.Attributes["unit"].Value;
                job.Name = node.Attributes["name"].Value;
                // Trailing spaces are trimmed so that Unit matches the exact strings in
                // Job.GetAmount.
                job.Unit = job.Unit.TrimEnd();
                if (!jobDic.ContainsKey(job.Code))
                {
                    jobDic.Add((job.Code), job);
                }
            }
        }


    }
}
