/*
 * Runs the cache through the app's flow, printing each result: it merges a server file list into
 * the cache, removes already cached ids from a product's target asset request set, then looks up
 * one file across all kinds. Last, it reads an activation's expiry date. The merge has to come
 * first, because the filter and the lookup both read only what it stored.
 */
using System;
using System.Collections.Generic;
using WebCommu;

namespace WebCommu.Example
{
    /// <summary>
    /// Uses the cache as the app does: merges a server list, filters a product's assets and reads
    /// an activation's expiry.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            WebInfodataCache cache = new WebInfodataCache();
            List<WebFileInfo> server = new List<WebFileInfo>
            {
                new WebFileInfo { m_ID = "t1", m_Type = 1, m_Ver = 1, m_FileURL = "t1.dat" },
                new WebFileInfo { m_ID = "m1", m_Type = 2, m_Ver = 1, m_FileURL = "m1.dat" },
                new WebFileInfo { m_ID = "v1", m_Type = 8, m_Ver = 1, m_FileURL = "v1.mp4" },
                new WebFileInfo { m_ID = "x1", m_Type = 3, m_Ver = 1, m_FileURL = "x1.dat" },
            };
            // The tests route types 1, 2, 4, 8 and 16 to the five kind dictionaries, so type 3
            // matches none of them; the expected counts here are targets 1, models 1, videos 1.
            cache.UpdateWebFileInfo(server);
            Console.WriteLine("Targets: " + cache.m_AllTargetWebInfo.Count + ", models: " + cache.m_AllModelWebInfo.Count
                + ", videos: " + cache.m_AllVideoWebInfo.Count + " (type 3 dropped)");

            WebProductInfo product = new WebProductInfo();
            product.m_ID = 7;
            product.m_Name = "Sample";
            product.m_TargetAssets.Add("t1");
            product.m_TargetAssets.Add("t2");
            HashSet<string> ids = new HashSet<string>(product.m_TargetAssets);
            // Of the request set {t1, t2}, only t1 is in the target dictionary, so the filter
            // removes it and "t2" is printed.
            cache.FilterTargetRequestIDs(ids);
            Console.WriteLine("Still to request for " + product.m_Name + ": " + string.Join(", ", ids));

            // The combined lookup searches every kind, so m1 is found in the model dictionary and
            // prints "m1.dat".
            WebFileInfo info = cache.GetWebFileInfo("m1");
            Console.WriteLine("Lookup m1: " + (info == null ? "none" : info.m_FileURL));

            ProductActivateInfo act = new ProductActivateInfo();
            act.m_PID = product.m_ID;
            act.m_ActType = 1;
            act.m_ActValue = 20271231;
            // With act type 1, the value is read as yyyyMMdd, so this prints 2027-12-31 23:59:59.
            Console.WriteLine("Activation expires: " + act.ConvertToDate().ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
