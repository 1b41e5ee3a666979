using System;
using System.IO;

namespace Soarer.NowPlaying
{
    /// <summary>
    /// The playing track's tags and, when it has one, its artwork on disk. Dispose removes the
    /// artwork: the URL cache entry that Windows Media Player's picture came from, or the file
    /// that was saved for iTunes.
    /// </summary>
    public class Media : IDisposable
    {
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Composer { get; set; }
        public string Album { get; set; }
        public string AlbumArtist { get; set; }
        public string Genre { get; set; }
        public string Year { get; set; }
        public FileInfo Artwork { get; set; }
        public INTERNET_CACHE_ENTRY_INFO ArtworkCache { get; set; }

        public void Dispose()
        {
            if (ArtworkCache.SourceUrlName != null)
            {
                NativeMethods.DeleteUrlCacheEntry(ArtworkCache.SourceUrlName);
            }
            else if (Artwork != null && File.Exists(Artwork.FullName))
            {
                File.Delete(Artwork.FullName);
            }
        }
    }
}
