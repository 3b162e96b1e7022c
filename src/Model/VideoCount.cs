/*
 * Plain pair of an id and a display text, with no logic.
 */
namespace Wpf_VideoWall.Model
{
    public class VideoCount
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
