/*
 * Tests WebInfodataCache by writing directly into its public per-kind dictionaries and then
 * calling its methods. It checks that each kind's lookup, filter and versioned update touch only
 * that kind's dictionary. It also checks that the combined lookup, filter and routed merge cover
 * all kinds, and that the routed merge waits on a per-kind dictionary's lock. Types and the Cache
 * helper fix the mapping every theory runs over: 1 target, 2 model, 4 dataset, 8 video, 16 image.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WebCommu;
using Xunit;

namespace WebCommu.Tests
{
    public class WebInfodataCacheTests
    {
        /// <summary>
        /// Any code outside these five, such as 0 or 3, has no dictionary.
        /// </summary>
        private static readonly int[] Types = { 1, 2, 4, 8, 16 };

        public static readonly TheoryData<int> Kinds = new TheoryData<int>(Types);

        /// <summary>
        /// The default branch also catches codes outside the five, but the tests only pass it the
        /// listed ones.
        /// </summary>
        private static Dictionary<string, WebFileInfo> Cache(WebInfodataCache cache, int type)
        {
            switch (type)
            {
                case 1: return cache.m_AllTargetWebInfo;
                case 2: return cache.m_AllModelWebInfo;
                case 4: return cache.m_AllDatasetWebInfo;
                case 8: return cache.m_AllVideoWebInfo;
                default: return cache.m_AllImageWebInfo;
            }
        }

        /// <summary>
        /// Every field except id and type comes from ver, so two versions of one id differ field by
        /// field. For example, ver 2 gives URL "a2", CRC 21 and size 22. This lets
        /// Assert.Equivalent detect a full copy.
        /// </summary>
        private static WebFileInfo Info(string id, int type, int ver)
        {
            return new WebFileInfo
            {
                m_ID = id, m_Desc = "d" + ver, m_Type = type, m_Ver = ver, m_VerDesc = "v" + ver,
                m_FileURL = id + ver, m_FileCRC = ver * 10 + 1, m_FileSize = ver * 10 + 2, m_Extra = "x" + ver,
            };
        }

        /// <summary>
        /// Holds "own" in the given kind and "other" in every other kind.
        /// </summary>
        private static WebInfodataCache Filled(int type, WebFileInfo own)
        {
            WebInfodataCache cache = new WebInfodataCache();
            foreach (int t in Types)
            {
                // Each dictionary ends up with one entry, so a per-kind getter or filter that read
                // a wrong dictionary would see "other".
                Cache(cache, t).Add(t == type ? "own" : "other", t == type ? own : Info("other", t, 1));
            }
            return cache;
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void PerKindLookupAndFilterUseOnlyThatKind(int type)
        {
            WebFileInfo own = Info("own", type, 1);
            WebInfodataCache cache = Filled(type, own);
            Func<string, WebFileInfo> get = type switch
            {
                1 => cache.GetTargetInfo,
                2 => cache.GetModelInfo,
                4 => cache.GetDatasetInfo,
                8 => cache.GetVideoInfo,
                _ => cache.GetImageInfo,
            };
            Action<HashSet<string>> filter = type switch
            {
                1 => cache.FilterTargetRequestIDs,
                2 => cache.FilterModelRequestIDs,
                4 => cache.FilterDatasetRequestIDs,
                8 => cache.FilterVideoRequestIDs,
                _ => cache.FilterImageRequestIDs,
            };

            Assert.Same(own, get("own"));
            // "other" exists only in the other kinds' dictionaries, so this kind's getter must
            // miss it.
            Assert.Null(get("other"));

            HashSet<string> ids = new HashSet<string> { "own", "other", "new" };
            filter(ids);
            // Only the id held by this kind is removed; ids cached under other kinds and unknown
            // ids both stay.
            Assert.Equal(new HashSet<string> { "other", "new" }, ids);
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void PerKindUpdateStoresNewAndCopiesOnlyHigherVersion(int type)
        {
            WebInfodataCache cache = new WebInfodataCache();
            Action<List<WebFileInfo>> update = type switch
            {
                1 => cache.UpdateTargetInfo,
                2 => cache.UpdateModelInfo,
                4 => cache.UpdateDatasetInfo,
                8 => cache.UpdateVideoInfo,
                _ => cache.UpdateImageInfo,
            };
            WebFileInfo first = Info("a", type, 1);

            update(new List<WebFileInfo> { first });
            // A new id stores the passed object itself, not a copy, and leaves the other four
            // dictionaries empty.
            Assert.Same(first, Cache(cache, type)["a"]);
            foreach (int t in Types)
            {
                Assert.Equal(t == type ? 1 : 0, Cache(cache, t).Count);
            }

            WebFileInfo newer = Info("a", type, 2);
            update(new List<WebFileInfo> { newer });
            // With a higher version, the cached object stays the same instance but takes every
            // field of the newer record.
            Assert.Same(first, Cache(cache, type)["a"]);
            Assert.Equivalent(newer, first);

            // The same version 2 with empty fields must not be copied, so the URL stays "a2".
            update(new List<WebFileInfo> { new WebFileInfo { m_ID = "a", m_Type = type, m_Ver = 2 } });
            Assert.Equal("a2", first.m_FileURL);
        }

        [Fact]
        public void GetWebFileInfoSearchesAllKindsTargetFirst()
        {
            WebInfodataCache cache = new WebInfodataCache();
            WebFileInfo target = Info("dup", 1, 1);
            cache.m_AllTargetWebInfo.Add("dup", target);
            foreach (int t in Types)
            {
                Cache(cache, t).Add("id" + t, Info("id" + t, t, 1));
                // TryAdd keeps the target's own "dup" object, and every other kind gets a
                // different "dup". Getting the target object back shows the target dictionary is
                // searched first.
                Cache(cache, t).TryAdd("dup", Info("dup", t, 1));
            }

            foreach (int t in Types)
            {
                Assert.Same(Cache(cache, t)["id" + t], cache.GetWebFileInfo("id" + t));
            }
            Assert.Same(target, cache.GetWebFileInfo("dup"));
            Assert.Null(cache.GetWebFileInfo("none"));
        }

        [Fact]
        public void FilterRequestIDsRemovesIdsOfEveryKind()
        {
            WebInfodataCache cache = new WebInfodataCache();
            HashSet<string> ids = new HashSet<string> { "new" };
            foreach (int t in Types)
            {
                Cache(cache, t).Add("id" + t, Info("id" + t, t, 1));
                ids.Add("id" + t);
            }

            cache.FilterRequestIDs(ids);
            Assert.Equal(new HashSet<string> { "new" }, ids);
        }

        [Fact]
        public void UpdateWebFileInfoRoutesByTypeAndDropsOthers()
        {
            WebInfodataCache cache = new WebInfodataCache();
            // Type 0 and type 3 records must be dropped, so each kind dictionary holds exactly one
            // entry afterwards.
            List<WebFileInfo> list = new List<WebFileInfo> { Info("zero", 0, 1) };
            foreach (int t in Types)
            {
                list.Add(Info("id" + t, t, 1));
                list.Add(Info("three" + t, 3, 1));
            }

            cache.UpdateWebFileInfo(list);
            foreach (int t in Types)
            {
                Assert.Same(list.Find(i => i.m_ID == "id" + t), Assert.Single(Cache(cache, t)).Value);
            }

            WebFileInfo cached = cache.m_AllModelWebInfo["id2"];
            // The routed merge applies the per-kind version rule: version 2 is copied into the
            // cached object, and a second version 2 is ignored.
            cache.UpdateWebFileInfo(new List<WebFileInfo> { Info("id2", 2, 2) });
            Assert.Equivalent(Info("id2", 2, 2), cached);
            cache.UpdateWebFileInfo(new List<WebFileInfo> { new WebFileInfo { m_ID = "id2", m_Type = 2, m_Ver = 2 } });
            Assert.Equal("id22", cached.m_FileURL);

            // A per-kind Update holds the dictionary's lock; the routed merge waits for it.
            Thread thread = new Thread(() => cache.UpdateWebFileInfo(new List<WebFileInfo> { Info("id2", 2, 3) }));
            // Holding the model dictionary's lock makes the merge thread block, so Join(200) times
            // out and returns false. Once the lock is released, the thread finishes and version 3
            // is copied.
            lock (cache.m_AllModelWebInfo)
            {
                thread.Start();
                Assert.False(thread.Join(200));
            }
            thread.Join();
            Assert.Equal(3, cached.m_Ver);
        }

        [Fact]
        public void ProductTargetAssetsFilteredAgainstTargetCache()
        {
            WebInfodataCache cache = new WebInfodataCache();
            // t2 has type 2, so it goes to the model dictionary, and the target filter leaves it
            // in the request set.
            cache.UpdateWebFileInfo(new List<WebFileInfo> { Info("t1", 1, 1), Info("t2", 2, 1) });
            WebProductInfo product = new WebProductInfo();
            product.m_TargetAssets.Add("t1");
            product.m_TargetAssets.Add("t2");

            HashSet<string> ids = new HashSet<string>(product.m_TargetAssets);
            cache.FilterTargetRequestIDs(ids);
            Assert.Equal(new HashSet<string> { "t2" }, ids);
        }
    }
}
