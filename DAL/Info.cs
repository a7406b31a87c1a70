/*
 * Holds the fixed catalog of music sources the program offers, a shorter list of source keys, and
 * the MusicSource record that describes one catalog entry. Both getters build a fresh collection
 * on every read, so callers may sort or edit the result without changing later reads. Each entry's
 * Value is the key that the matching DAL class writes into Music.Source, as with BZZG, Baidu,
 * Beiwa, Kugou, Kuwo, Migu, Lingdu, Missevan, DJ169 and Htqyy.
 */
using System.Collections.Generic;

namespace DAL
{
    public static class Info
    {
        public static List<MusicSource> Sources
        {
            get
            {
                List<MusicSource> sources = new List<MusicSource>();
                // The arguments after the key are, in order, Enabled, SupportLocal, SuppwotWeb and
                // NeedInternet. Five entries in this list pass false for Enabled: Baidu, _1Ting,
                // DJ169, _127 and Htqyy.
                sources.Add(new MusicSource("主流平台聚合", "Together1", true, true, true, true));
                sources.Add(new MusicSource("网易云音乐", "Netease", true, true, true, true));
                sources.Add(new MusicSource("酷我音乐", "Kuwo", true, true, true, true));
                sources.Add(new MusicSource("酷狗音乐", "Kugou", true, true, true, true));
                sources.Add(new MusicSource("QQ音乐", "QQ", true, true, true, true));
                sources.Add(new MusicSource("虾米音乐", "Xiami", true, true, true, true));
                sources.Add(new MusicSource("百度音乐", "Baidu", false, true, true, true));
                sources.Add(new MusicSource("咪咕音乐", "Migu", true, true, true, true));
                sources.Add(new MusicSource("全民k歌", "Wesing", true, true, true, true));
                sources.Add(new MusicSource("杂牌音乐聚合", "Together2", true, true, true, true));
                // The two shared entries pass false for SupportLocal and for NeedInternet, unlike
                // every other entry.
                sources.Add(new MusicSource("共享曲库", "Shared", true, false, true, false));
                sources.Add(new MusicSource("全民k歌(个人收藏)","SharedWesing",true,false,true,false));
                sources.Add(new MusicSource("听哇纯音乐", "Tingwa", true, true, true, true));
                sources.Add(new MusicSource("贝瓦儿歌", "Beiwa", true, true, true, true));
                sources.Add(new MusicSource("一听音乐", "_1Ting", false, true, true, true));
                sources.Add(new MusicSource("5nd音乐", "_5nd", true, true, true, true));
                sources.Add(new MusicSource("九酷音乐", "_9ku", true, true, true, true));
                sources.Add(new MusicSource("音乐客", "Yinyueke", true, true, true, true));
                sources.Add(new MusicSource("猫耳FM", "Missevan", true, true, true, true));
                sources.Add(new MusicSource("YYmp3", "YYmp3", true, true, true, true));
                sources.Add(new MusicSource("伴奏中国(试听)", "BZZG", true, true, true, true));
                sources.Add(new MusicSource("UU伴奏网(试听)", "UUBZW", true, true, true, true));
                sources.Add(new MusicSource("零度音乐网", "Lingdu", true, true, true, true));
                sources.Add(new MusicSource("豆芽音乐网", "YDJ8", true, true, true, true));
                sources.Add(new MusicSource("梦想人生舞曲", "DJ169", false, true, true, true));
                sources.Add(new MusicSource("127音乐外链", "_127", false, true, true, true));
                sources.Add(new MusicSource("好听轻音乐", "Htqyy", false, true, true, true));
                return sources;
            }
        }
        public static string[] ResearchSource
        {
            get
            {
                // These six keys all also appear as Value keys in Sources, and a new array is
                // returned on each read.
                string[] sources = {
                    "Netease","Kuwo","QQ","Xiami","Kugou","Migu"
                };
                return sources;
            }
        }
    }

    /// <summary>
    /// One catalog entry holds a display name, a key and four flags. The parameterless constructor
    /// leaves both strings null and every flag false.
    /// </summary>
    public class MusicSource
    {
        private string displayname;
        private string value;
        private bool enabled;
        private bool supportlocal;
        private bool suppwotweb;
        private bool needinternet;
        public string DisplayName { get => displayname; set => displayname = value; }
        /// <summary>
        /// The setter needs this.value because the setter's implicit parameter is also called
        /// value.
        /// </summary>
        public string Value { get => this.value; set => this.value = value; }
        public bool Enabled { get => enabled; set => enabled = value; }
        public bool SupportLocal { get => supportlocal; set => supportlocal = value; }
        public bool SuppwotWeb { get => suppwotweb; set => suppwotweb = value; }
        public bool NeedInternet { get => needinternet; set => needinternet = value; }

        public MusicSource() { }
        public MusicSource(string name, string value, bool en, bool local, bool web, bool need)
        {
            DisplayName = name;
            Value = value;
            Enabled = en;
            SupportLocal = local;
            SuppwotWeb = web;
            NeedInternet = need;
        }

        /// <summary>
        /// Anything that formats an entry with ToString shows the display name, while Value stays
        /// the key.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
