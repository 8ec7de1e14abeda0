namespace MusicApp
{
    /// <summary>
    /// Plain data holder for one Discover tile on MainPage; the XAML template binds Title and
    /// IconPath, and the tap handler reads the item back from DataContext.
    /// </summary>
    public class GridItem
    {
        public string Title { get; set; }                // Tile caption, also picks the page to open
        public string IconPath { get; set; }             // Path to the tile image
    }
}
