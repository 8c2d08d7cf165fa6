/*
 * Describes one product entry; m_TargetAssets starts as an empty list in the constructor, so
 * callers can add to it without a null check.
 */
using System;
using System.Collections.Generic;

namespace WebCommu
{
    [Serializable]
    public class WebProductInfo
    {
        public int m_ID;
        public string m_Name;
        public string m_Desc;
        public int m_Type;
        public int m_CategoryID;
        public int m_DisplayIndex;
        public int m_Ver;
        public string m_VerDesc;
        public string m_IconResID;
        public List<string> m_TargetAssets;

        public WebProductInfo()
        {
            m_TargetAssets = new List<string>();
        }
    }
}
