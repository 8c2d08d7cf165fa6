/*
 * Keeps an in-memory cache of file descriptors split into five dictionaries keyed by ID, one per
 * kind of item. Callers merge server lists in through the Update methods, either per kind or
 * through UpdateWebFileInfo, which routes each entry by its m_Type flag. A merge adds unknown IDs
 * and overwrites an existing entry only when the incoming m_Ver is higher. Lookups return the
 * cached object or null, and the Filter methods strip already-cached IDs from a caller's set so
 * that only unknown IDs remain.
 */
using System;
using System.Collections.Generic;

namespace WebCommu
{
    /// <summary>
    /// Describes one downloadable file. The cache stores these objects by reference and later
    /// updates them field by field, so any holder of an instance sees newer values after a merge.
    /// </summary>
    [Serializable]
    public class WebFileInfo
    {
        public string m_ID;
        public string m_Desc;
        /// <summary>
        /// Kind flag; UpdateWebFileInfo accepts only 1, 2, 4, 8 or 16 and drops any other value.
        /// </summary>
        public int m_Type;
        /// <summary>
        /// Version number compared by the Update methods; only a strictly greater value replaces a
        /// cached entry.
        /// </summary>
        public int m_Ver;
        public string m_VerDesc;
        public string m_FileURL;
        public long m_FileCRC;
        public long m_FileSize;
        public string m_Extra;
    }

    /// <summary>
    /// All five dictionaries are created by the constructor, so lookups and merges never meet a
    /// null dictionary unless a caller replaces one through its public field.
    /// </summary>
    public class WebInfodataCache
    {
        /// <summary>
        /// Each dictionary maps an m_ID to the single WebFileInfo instance cached for it; keys use
        /// the default string comparer, so IDs are compared ordinally and case-sensitively.
        /// </summary>
        public Dictionary<string, WebFileInfo> m_AllDatasetWebInfo;
        public Dictionary<string, WebFileInfo> m_AllTargetWebInfo;
        public Dictionary<string, WebFileInfo> m_AllModelWebInfo;
        public Dictionary<string, WebFileInfo> m_AllVideoWebInfo;
        public Dictionary<string, WebFileInfo> m_AllImageWebInfo;

        public WebInfodataCache()
        {
            m_AllDatasetWebInfo = new Dictionary<string, WebFileInfo>();
            m_AllTargetWebInfo = new Dictionary<string, WebFileInfo>();
            m_AllModelWebInfo = new Dictionary<string, WebFileInfo>();
            m_AllVideoWebInfo = new Dictionary<string, WebFileInfo>();
            m_AllImageWebInfo = new Dictionary<string, WebFileInfo>();
        }

        /// <summary>
        /// Returns the cached target entry itself, not a copy, or null when the ID is unknown; a
        /// null id throws ArgumentNullException from ContainsKey. The other per-kind getters follow
        /// the same pattern.
        /// </summary>
        public WebFileInfo GetTargetInfo(string id)
        {
            if (m_AllTargetWebInfo.ContainsKey(id))
            {
                return m_AllTargetWebInfo[id];
            }
            else
            {
                return null;
            }
        }

        public WebFileInfo GetDatasetInfo(string id)
        {
            if (m_AllDatasetWebInfo.ContainsKey(id))
            {
                return m_AllDatasetWebInfo[id];
            }
            else
            {
                return null;
            }
        }

        public WebFileInfo GetModelInfo(string id)
        {
            if (m_AllModelWebInfo.ContainsKey(id))
            {
                return m_AllModelWebInfo[id];
            }
            else
            {
                return null;
            }
        }

        public WebFileInfo GetVideoInfo(string id)
        {
            if (m_AllVideoWebInfo.ContainsKey(id))
            {
                return m_AllVideoWebInfo[id];
            }
            else
            {
                return null;
            }
        }

        public WebFileInfo GetImageInfo(string id)
        {
            if (m_AllImageWebInfo.ContainsKey(id))
            {
                return m_AllImageWebInfo[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Searches the dictionaries in a fixed order: target, dataset, model, video, image. If the
        /// same ID sits in more than one, the first match wins, so an ID in both the model and
        /// image dictionaries returns the model entry.
        /// </summary>
        public WebFileInfo GetWebFileInfo(string id)
        {
            if (m_AllTargetWebInfo.ContainsKey(id))
            {
                return m_AllTargetWebInfo[id];
            }
            else if (m_AllDatasetWebInfo.ContainsKey(id))
            {
                return m_AllDatasetWebInfo[id];
            }
            else if (m_AllModelWebInfo.ContainsKey(id))
            {
                return m_AllModelWebInfo[id];
            }
            else if (m_AllVideoWebInfo.ContainsKey(id))
            {
                return m_AllVideoWebInfo[id];
            }
            else if (m_AllImageWebInfo.ContainsKey(id))
            {
                return m_AllImageWebInfo[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Removes from the caller's set, in place, every ID already cached as a target, leaving
        /// only unknown IDs. Matches are gathered into a list first because removing from a HashSet
        /// while enumerating it throws InvalidOperationException. Example: set {a, b, c} with only
        /// b cached ends as {a, c}.
        /// </summary>
        public void FilterTargetRequestIDs(HashSet<string> idset)
        {
            List<string> list = new List<string>();
            foreach (string id in idset)
            {
                if (m_AllTargetWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
            }

            // Removal order does not matter; removing each collected ID once takes out exactly the
            // matched ones.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                idset.Remove(list[i]);
            }
        }

        /// <summary>
        /// Same two-pass removal as FilterTargetRequestIDs, checked against the model dictionary.
        /// </summary>
        public void FilterModelRequestIDs(HashSet<string> idset)
        {
            List<string> list = new List<string>();
            foreach (string id in idset)
            {
                if (m_AllModelWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
            }

            for (int i = list.Count - 1; i >= 0; i--)
            {
                idset.Remove(list[i]);
            }
        }

        /// <summary>
        /// Two-pass removal against the dataset dictionary.
        /// </summary>
        public void FilterDatasetRequestIDs(HashSet<string> idset)
        {
            List<string> list = new List<string>();
            foreach (string id in idset)
            {
                if (m_AllDatasetWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
            }

            for (int i = list.Count - 1; i >= 0; i--)
            {
                idset.Remove(list[i]);
            }
        }

        /// <summary>
        /// Two-pass removal against the video dictionary.
        /// </summary>
        public void FilterVideoRequestIDs(HashSet<string> idset)
        {
            List<string> list = new List<string>();
            foreach (string id in idset)
            {
                if (m_AllVideoWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
            }

            for (int i = list.Count - 1; i >= 0; i--)
            {
                idset.Remove(list[i]);
            }
        }

        /// <summary>
        /// Two-pass removal against the image dictionary.
        /// </summary>
        public void FilterImageRequestIDs(HashSet<string> idset)
        {
            List<string> list = new List<string>();
            foreach (string id in idset)
            {
                if (m_AllImageWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
            }

            for (int i = list.Count - 1; i >= 0; i--)
            {
                idset.Remove(list[i]);
            }
        }

        /// <summary>
        /// Removes any ID found in any of the five dictionaries. The else-if chain stops at the
        /// first hit, so each ID is added to the removal list at most once even when several
        /// dictionaries hold it.
        /// </summary>
        public void FilterRequestIDs(HashSet<string> idset)
        {
            List<string> list = new List<string>();
            foreach (string id in idset)
            {
                if (m_AllTargetWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
                else if (m_AllDatasetWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
                else if (m_AllModelWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
                else if (m_AllVideoWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
                else if (m_AllImageWebInfo.ContainsKey(id))
                {
                    list.Add(id);
                }
            }

            for (int i = list.Count - 1; i >= 0; i--)
            {
                idset.Remove(list[i]);
            }
        }

        /// <summary>
        /// Merges a list into the target dictionary regardless of each entry's m_Type. An unknown
        /// ID stores the list's own object, so later changes to it by the caller show up in the
        /// cache. A known ID is updated only when the incoming m_Ver is strictly greater: cached 3,
        /// incoming 5 copies every field and sets m_Ver to 5; incoming 3 or 2 is ignored.
        /// </summary>
        public void UpdateTargetInfo(List<WebFileInfo> list)
        {
            // Locks on the dictionary instance. Only this method and UpdateWebFileInfo lock the
            // same object; lookups and filters take no lock.
            lock (m_AllTargetWebInfo)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // A null entry or null m_ID throws here, and entries merged before the failing
                    // one stay merged.
                    if (m_AllTargetWebInfo.ContainsKey(list[i].m_ID))
                    {
                        if (list[i].m_Ver > m_AllTargetWebInfo[list[i].m_ID].m_Ver)
                        {
                            // Fields are copied into the existing instance instead of replacing
                            // the dictionary value, so references handed out by the getters stay
                            // current. m_ID is not copied since it is the key and already equal.
                            m_AllTargetWebInfo[list[i].m_ID].m_Desc = list[i].m_Desc;
                            m_AllTargetWebInfo[list[i].m_ID].m_Extra = list[i].m_Extra;
                            m_AllTargetWebInfo[list[i].m_ID].m_FileCRC = list[i].m_FileCRC;
                            m_AllTargetWebInfo[list[i].m_ID].m_FileSize = list[i].m_FileSize;
                            m_AllTargetWebInfo[list[i].m_ID].m_FileURL = list[i].m_FileURL;
                            m_AllTargetWebInfo[list[i].m_ID].m_Type = list[i].m_Type;
                            m_AllTargetWebInfo[list[i].m_ID].m_Ver = list[i].m_Ver;
                            m_AllTargetWebInfo[list[i].m_ID].m_VerDesc = list[i].m_VerDesc;
                        }
                    }
                    else
                    {
                        // If the same ID appears twice in one list, the second occurrence is
                        // compared against the first, which is now the cached object.
                        m_AllTargetWebInfo.Add(list[i].m_ID, list[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same merge rules as UpdateTargetInfo, applied to the model dictionary under its own
        /// lock.
        /// </summary>
        public void UpdateModelInfo(List<WebFileInfo> list)
        {
            lock (m_AllModelWebInfo)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (m_AllModelWebInfo.ContainsKey(list[i].m_ID))
                    {
                        if (list[i].m_Ver > m_AllModelWebInfo[list[i].m_ID].m_Ver)
                        {
                            m_AllModelWebInfo[list[i].m_ID].m_Desc = list[i].m_Desc;
                            m_AllModelWebInfo[list[i].m_ID].m_Extra = list[i].m_Extra;
                            m_AllModelWebInfo[list[i].m_ID].m_FileCRC = list[i].m_FileCRC;
                            m_AllModelWebInfo[list[i].m_ID].m_FileSize = list[i].m_FileSize;
                            m_AllModelWebInfo[list[i].m_ID].m_FileURL = list[i].m_FileURL;
                            m_AllModelWebInfo[list[i].m_ID].m_Type = list[i].m_Type;
                            m_AllModelWebInfo[list[i].m_ID].m_Ver = list[i].m_Ver;
                            m_AllModelWebInfo[list[i].m_ID].m_VerDesc = list[i].m_VerDesc;
                        }
                    }
                    else
                    {
                        m_AllModelWebInfo.Add(list[i].m_ID, list[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same merge rules, applied to the dataset dictionary.
        /// </summary>
        public void UpdateDatasetInfo(List<WebFileInfo> list)
        {
            lock (m_AllDatasetWebInfo)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (m_AllDatasetWebInfo.ContainsKey(list[i].m_ID))
                    {
                        if (list[i].m_Ver > m_AllDatasetWebInfo[list[i].m_ID].m_Ver)
                        {
                            m_AllDatasetWebInfo[list[i].m_ID].m_Desc = list[i].m_Desc;
                            m_AllDatasetWebInfo[list[i].m_ID].m_Extra = list[i].m_Extra;
                            m_AllDatasetWebInfo[list[i].m_ID].m_FileCRC = list[i].m_FileCRC;
                            m_AllDatasetWebInfo[list[i].m_ID].m_FileSize = list[i].m_FileSize;
                            m_AllDatasetWebInfo[list[i].m_ID].m_FileURL = list[i].m_FileURL;
                            m_AllDatasetWebInfo[list[i].m_ID].m_Type = list[i].m_Type;
                            m_AllDatasetWebInfo[list[i].m_ID].m_Ver = list[i].m_Ver;
                            m_AllDatasetWebInfo[list[i].m_ID].m_VerDesc = list[i].m_VerDesc;
                        }
                    }
                    else
                    {
                        m_AllDatasetWebInfo.Add(list[i].m_ID, list[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same merge rules for the video dictionary.
        /// </summary>
        public void UpdateVideoInfo(List<WebFileInfo> list)
        {
            lock (m_AllVideoWebInfo)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (m_AllVideoWebInfo.ContainsKey(list[i].m_ID))
                    {
                        if (list[i].m_Ver > m_AllVideoWebInfo[list[i].m_ID].m_Ver)
                        {
                            m_AllVideoWebInfo[list[i].m_ID].m_Desc = list[i].m_Desc;
                            m_AllVideoWebInfo[list[i].m_ID].m_Extra = list[i].m_Extra;
                            m_AllVideoWebInfo[list[i].m_ID].m_FileCRC = list[i].m_FileCRC;
                            m_AllVideoWebInfo[list[i].m_ID].m_FileSize = list[i].m_FileSize;
                            m_AllVideoWebInfo[list[i].m_ID].m_FileURL = list[i].m_FileURL;
                            m_AllVideoWebInfo[list[i].m_ID].m_Type = list[i].m_Type;
                            m_AllVideoWebInfo[list[i].m_ID].m_Ver = list[i].m_Ver;
                            m_AllVideoWebInfo[list[i].m_ID].m_VerDesc = list[i].m_VerDesc;
                        }
                    }
                    else
                    {
                        m_AllVideoWebInfo.Add(list[i].m_ID, list[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same merge rules for the image dictionary.
        /// </summary>
        public void UpdateImageInfo(List<WebFileInfo> list)
        {
            lock (m_AllImageWebInfo)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (m_AllImageWebInfo.ContainsKey(list[i].m_ID))
                    {
                        if (list[i].m_Ver > m_AllImageWebInfo[list[i].m_ID].m_Ver)
                        {
                            m_AllImageWebInfo[list[i].m_ID].m_Desc = list[i].m_Desc;
                            m_AllImageWebInfo[list[i].m_ID].m_Extra = list[i].m_Extra;
                            m_AllImageWebInfo[list[i].m_ID].m_FileCRC = list[i].m_FileCRC;
                            m_AllImageWebInfo[list[i].m_ID].m_FileSize = list[i].m_FileSize;
                            m_AllImageWebInfo[list[i].m_ID].m_FileURL = list[i].m_FileURL;
                            m_AllImageWebInfo[list[i].m_ID].m_Type = list[i].m_Type;
                            m_AllImageWebInfo[list[i].m_ID].m_Ver = list[i].m_Ver;
                            m_AllImageWebInfo[list[i].m_ID].m_VerDesc = list[i].m_VerDesc;
                        }
                    }
                    else
                    {
                        m_AllImageWebInfo.Add(list[i].m_ID, list[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Routes each entry by its m_Type to one dictionary: 1 target, 2 model, 4 dataset, 8
        /// video, 16 image. Values are matched exactly, so combined flags such as 3 match none of
        /// these and are skipped without error.
        /// </summary>
        public void UpdateWebFileInfo(List<WebFileInfo> list)
        {
            // Like the per-kind Update methods, each entry's merge locks the dictionary it changes.
            for (int i = 0; i < list.Count; i++)
            {
                // Starts null so that an unmatched type can be detected below.
                Dictionary<string, WebFileInfo> dict = null;
                if (list[i].m_Type == 1)
                {
                    dict = m_AllTargetWebInfo;
                }
                else if (list[i].m_Type == 2)
                {
                    dict = m_AllModelWebInfo;
                }
                else if (list[i].m_Type == 4)
                {
                    dict = m_AllDatasetWebInfo;
                }
                else if (list[i].m_Type == 8)
                {
                    dict = m_AllVideoWebInfo;
                }
                else if (list[i].m_Type == 16)
                {
                    dict = m_AllImageWebInfo;
                }

                // Entries with an unrecognised type leave dict null and are dropped; the loop goes
                // on with the next entry.
                if (dict != null)
                {
                    lock (dict)
                    {
                        if (dict.ContainsKey(list[i].m_ID))
                        {
                            // Same strictly-greater version rule as the per-kind methods; m_Type
                            // is overwritten with the value that chose this dictionary, so the
                            // entry stays consistent with where it is stored.
                            if (list[i].m_Ver > dict[list[i].m_ID].m_Ver)
                            {
                                dict[list[i].m_ID].m_Desc = list[i].m_Desc;
                                dict[list[i].m_ID].m_Extra = list[i].m_Extra;
                                dict[list[i].m_ID].m_FileCRC = list[i].m_FileCRC;
                                dict[list[i].m_ID].m_FileSize = list[i].m_FileSize;
                                dict[list[i].m_ID].m_FileURL = list[i].m_FileURL;
                                dict[list[i].m_ID].m_Type = list[i].m_Type;
                                dict[list[i].m_ID].m_Ver = list[i].m_Ver;
                                dict[list[i].m_ID].m_VerDesc = list[i].m_VerDesc;
                            }
                        }
                        else
                        {
                            // The incoming object itself becomes the cached entry.
                            dict.Add(list[i].m_ID, list[i]);
                        }
                    }
                }
            }
        }
    }
}
