// Stand-in data: the catalog that every site handler answers from, read anew from the data
// folder on each request (catalog.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Stubs.Web
{
    public class Song
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string[] Lyric { get; set; }
        /// <summary>QQ's first stream link gives nothing for this song, so its fallback answers.</summary>
        public bool QqFirstLinkDead { get; set; }
        /// <summary>A vip item on the sites that mark them.</summary>
        public bool Vip { get; set; }
    }

    public class Playlist
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string[] Songs { get; set; }
    }

    public class Work
    {
        public string ShareId { get; set; }
        public string Title { get; set; }
        public int Time { get; set; }
        public bool Mv { get; set; }
        public int PlayNum { get; set; }
        /// <summary>The play page carries no playurl, so only the play-url endpoint gives it.</summary>
        public bool NoPlayUrl { get; set; }
        public string[] Lyric { get; set; }
    }

    public class User
    {
        public string Uid { get; set; }
        public string Nickname { get; set; }
        public List<Work> Works { get; set; }
    }

    public class Catalog
    {
        public List<Song> Songs { get; set; }
        public List<Playlist> Playlists { get; set; }
        public List<User> Users { get; set; }

        public static Catalog Load(string dir)
        {
            return JsonSerializer.Deserialize<Catalog>(File.ReadAllText(Path.Combine(dir, "catalog.json")),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public Song Song(string id)
        {
            return Songs.FirstOrDefault(s => s.Id == id);
        }

        /// <summary>The songs whose name or artist holds the word.</summary>
        public List<Song> Find(string word)
        {
            word = word ?? "";
            return Songs.Where(s => s.Name.Contains(word, StringComparison.OrdinalIgnoreCase) || s.Artist.Contains(word, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>Page page (from 1) of num items.</summary>
        public static List<T> Page<T>(List<T> all, int page, int num)
        {
            return all.Skip(Math.Max(page - 1, 0) * num).Take(num).ToList();
        }

        public Work Work(string shareId)
        {
            return Users.SelectMany(u => u.Works).FirstOrDefault(w => w.ShareId == shareId);
        }

        public User OwnerOf(Work w)
        {
            return Users.First(u => u.Works.Contains(w));
        }

        /// <summary>True for a song id or a work's share id, the names of the media paths.</summary>
        public bool Knows(string id)
        {
            return Song(id) != null || Work(id) != null;
        }
    }
}
