namespace ElneRen
{
    /// <summary>
    /// Visible when the video list is not null or empty.
    /// </summary>
    public class StoricoVideoIsVisibleConverter : ShowVideoIsVisibleConverter
    {
    }
}
