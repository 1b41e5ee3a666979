// Stand-in for iTunesLib, the COM type library that iTunes for Windows registers. That library
// cannot be had on the build machine (it is made from the installed iTunes), so this plain
// class library holds only the types and members that NowPlayingService calls, so that the
// program builds. These interfaces are not COM imports: casting the iTunes COM object to
// iTunesApp fails, so "now playing" from iTunes adds nothing. To use iTunes, reference the
// interop assembly generated from the installed type library instead.
namespace iTunesLib
{
    public enum ITArtworkFormat
    {
        ITArtworkFormatUnknown,
        ITArtworkFormatJPEG,
        ITArtworkFormatPNG,
        ITArtworkFormatBMP
    }

    /// <summary>
    /// The application object. CurrentTrack is the playing track, or null.
    /// </summary>
    public interface iTunesApp
    {
        object CurrentTrack { get; }
    }

    /// <summary>
    /// A track's artworks, indexed from 1.
    /// </summary>
    public interface IITArtworkCollection
    {
        int Count { get; }
        IITArtwork this[int index] { get; }
    }

    public interface IITArtwork
    {
        ITArtworkFormat Format { get; }
        void SaveArtworkToFile(string filePath);
    }
}
