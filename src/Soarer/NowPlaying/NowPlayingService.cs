/*
 * Reads the track that is currently playing from one of two COM-automated media players and packs
 * its tags and cover art into a Media object. The Windows Media Player path creates a player
 * object by CLSID, reads named attributes from its currentMedia, and takes artwork from a URL
 * cache entry. The iTunes path creates the application object on a task and reads the track in a
 * continuation. Both paths return null when there is no current item, return whatever Media was
 * built so far when a caught error occurs, and release the COM objects they hold in a finally
 * block through the shared ReleaseComObject helper.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using iTunesLib;

namespace Soarer.NowPlaying
{
    /// <summary>
    /// NowPlayingService の実装です。
    /// このクラスは再生中の楽曲情報を取得します。
    /// </summary>
    public class NowPlayingService
    {
        #region MetadataExtraction
        /// <summary>
        /// Ignores null and non-COM objects, so finally blocks can pass variables that were never
        /// assigned. Marshal.ReleaseComObject lowers the reference count of the runtime callable
        /// wrapper.
        /// </summary>
        private static void ReleaseComObject(object o)
        {
            if (o == null)
            {
                return;
            }

            if (!Marshal.IsComObject(o))
            {
                return;
            }

            Marshal.ReleaseComObject(o);
        }

        /// <summary>
        /// Windows Media Player の場合、現在再生中のメディアのプロパティを取得します。
        /// </summary>
        /// <returns>現在再生中のメディアのプロパティ</returns>
        public static Media GetCurrentMediaOfWindowsMediaPlayer()
        {
            Media media = null;

            IOleObject windowsMediaPlayer = null;
            dynamic currentMedia = null;
            dynamic picture = null;
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("6bf52a52-394a-11d3-b153-00c04f79faa6")); ;
                if (type == null) { return null; }
                windowsMediaPlayer = (IOleObject)Activator.CreateInstance(type);
                if (windowsMediaPlayer == null) { return null; }
                windowsMediaPlayer.SetClientSite(new PlayerControl());
                currentMedia = ((dynamic)windowsMediaPlayer).currentMedia;
                if (currentMedia == null)
                {
                    return null;
                }
                media = new Media
                {
                    Title = currentMedia.getItemInfo("Title"),
                    Artist = currentMedia.getItemInfo("Author"),
                    Composer = currentMedia.getItemInfo("WM/Composer"),
                    Album = currentMedia.getItemInfo("WM/AlbumTitle"),
                    AlbumArtist = currentMedia.getItemInfo("WM/AlbumArtist"),
                    Genre = currentMedia.getItemInfo("WM/Genre"),
                    Year = currentMedia.getItemInfo("WM/Year"),
                };
                // An empty or null album artist falls back to the artist, so a track tagged only
                // with an author still gets both fields.
                if (String.IsNullOrEmpty(media.AlbumArtist))
                {
                    media.AlbumArtist = media.Artist;
                }
                // With no WM/Picture attribute the method returns the text tags and leaves
                // ArtworkCache and Artwork unset.
                if (currentMedia.getAttributeCountByType("WM/Picture", "") < 1)
                {
                    return media;
                }
                picture = currentMedia.getItemInfoByType("WM/Picture", "", 0);
                // The picture's URL goes to NativeMethods.GetUrlCacheEntryInfo, and the
                // LocalFileName of the result becomes the Artwork file.
                media.ArtworkCache = NativeMethods.GetUrlCacheEntryInfo(picture.URL as string);
                media.Artwork = new System.IO.FileInfo(media.ArtworkCache.LocalFileName);
                return media;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                return media;
            }
            catch (Win32Exception)
            {
                return media;
            }
            catch (System.IO.IOException)
            {
                return media;
            }
            finally
            {
                // Objects are released from the most derived outward. The player is closed without
                // saving before its wrapper is released.
                ReleaseComObject(picture);
                if (currentMedia != null)
                {
                    ReleaseComObject(currentMedia);
                }
                if (windowsMediaPlayer != null)
                {
                    windowsMediaPlayer.Close(OLECLOSE.NOSAVE);
                    ReleaseComObject(windowsMediaPlayer);
                }
            }
        }

        /// <summary>
        /// iTunes Store の場合、現在再生中のメディアのプロパティを取得します。
        /// </summary>
        /// <returns>現在再生中のメディアのプロパティ</returns>
        public static Task<Media> GetCurrentMediaOfiTunes()
        {
            // Creating the iTunes object runs on a task. The continuation then reads the track on
            // the result.
            return Task.Factory.StartNew<iTunesApp>(() =>
            {
                Type type = Type.GetTypeFromCLSID(new Guid("DC0C2640-1415-4644-875C-6F4D769839BA"));
                var app = (iTunesApp)Activator.CreateInstance(type);
                return app;
            }).ContinueWith<Media>((task) =>
            {
                // On a fault the first inner exception is rethrown. The continuation's exception
                // then wraps the original error instead of a nested AggregateException.
                if (task.Exception == null)
                {
                    return GetCurrentMediaOfiTunes(task.Result);
                }
                else
                {
                    throw task.Exception.InnerException;
                }
            });
        }
        private static Media GetCurrentMediaOfiTunes(iTunesApp app)
        {
            Media media = null;

            dynamic currentTrack = null;
            IITArtworkCollection artworks = null;
            IITArtwork artwork = null;

            try
            {
                currentTrack = app.CurrentTrack;
                if (currentTrack == null)
                {
                    return null;
                }
                // Null string properties become "", so later fallbacks never see null in these
                // fields.
                media = new Media
                {
                    Title = currentTrack.Name ?? "",
                    Artist = currentTrack.Artist ?? "",
                    Composer = currentTrack.Composer ?? "",
                    Album = currentTrack.Album ?? "",
                    AlbumArtist = currentTrack.Artist ?? "",
                    Genre = currentTrack.Genre ?? "",
                    Year = currentTrack.Year.ToString() ?? "",
                };
                // Replaces the artist copied above with the track's album artist whenever that
                // value is not null.
                media.AlbumArtist = currentTrack.AlbumArtist ?? media.Artist ?? "";
                artworks = currentTrack.Artwork;
                if (artworks.Count > 0)
                {
                    // Reads the item at index 1 only after Count has shown that at least one
                    // exists.
                    artwork = artworks[1];
                    // A random name in the temp folder keeps successive saves from colliding. The
                    // switch appends an extension by format, so an unlisted format leaves the file
                    // without one.
                    string artworkPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                    switch (artwork.Format)
                    {
                        case ITArtworkFormat.ITArtworkFormatBMP:
                            artworkPath += ".bmp";
                            break;
                        case ITArtworkFormat.ITArtworkFormatJPEG:
                            artworkPath += ".jpg";
                            break;
                        case ITArtworkFormat.ITArtworkFormatPNG:
                            artworkPath += ".png";
                            break;
                        default:
                            break;
                    }
                    artwork.SaveArtworkToFile(artworkPath);
                    media.Artwork = new System.IO.FileInfo(artworkPath);
                }
                return media;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // Returns the partial result, the same way the Windows Media Player path does.
                return media;
            }
            catch (System.IO.IOException)
            {
                return media;
            }
            finally
            {
                ReleaseComObject(artwork);
                ReleaseComObject(artworks);
                ReleaseComObject(currentTrack);
                ReleaseComObject(app);
            }
        }
        #endregion
    }
}
