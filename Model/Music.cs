using System;
using System.Collections.Generic;
using System.Data;

namespace Model
{
    /// <summary>
    /// One song of a source. Two values of the same song (same Name and Artist) are equal, so the
    /// aggregates can drop a song that several platforms return.
    /// </summary>
    public class Music
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string PicId { get; set; }
        public string PicUrl { get; set; }
        public string Url { get; set; }
        public Lyric Lrc { get; set; }
        public string Source { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Music m && m.Name == Name && m.Artist == Artist;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Name, Artist);
        }

        /// <summary>
        /// One Music for each row with the columns Id, Name, Artist, Album and Source.
        /// </summary>
        public static List<Music> TableToModel(DataTable t)
        {
            List<Music> l = new List<Music>();
            foreach (DataRow r in t.Rows)
            {
                l.Add(new Music
                {
                    Id = r["Id"].ToString(),
                    Name = r["Name"].ToString(),
                    Artist = r["Artist"].ToString(),
                    Album = r["Album"].ToString(),
                    Source = r["Source"].ToString()
                });
            }
            return l;
        }
    }
}
