namespace Soarer
{
    /// <summary>
    /// A window that belongs to the main window, so errors shown for it reach the main window's
    /// account handling.
    /// </summary>
    public interface IMainWindow
    {
        MainWindow MainWindow { get; }
    }
}
