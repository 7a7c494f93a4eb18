/*
 * Tracks the previous page path and a list of URL patterns, and raises OnChange whenever either of
 * them changes.
 */
namespace SyveNo.State
{
    public class PageStateContainer
    {
        private string prePage = "/";
        public string PrePage
        {
            get => prePage;
            set
            {
                prePage = value;
                NotifyStateChanged();
            }
        }
        private List<string> includePatterns = [];
        public List<string> IncludePatterns
        {
            // When the stored list is empty, the getter returns a new one-item fallback list.
            // Adding to that returned list does not change the stored list.
            get => includePatterns.Count > 0 ? includePatterns : ["/abc/def/ghi"];
            set
            {
                includePatterns = value;
                NotifyStateChanged();
            }
        }

        public void AddIncludePattern(string urlPattern)
        {
            // A pattern that is already present is ignored, and no notification is raised.
            if (includePatterns.FindIndex(q => q == urlPattern) < 0)
            {
                includePatterns.Add(urlPattern);
                NotifyStateChanged();
            }
        }

        public void RemoveIncludePattern(string urlPattern)
        {
            if (includePatterns.FindIndex(q => q == urlPattern) >= 0)
            {
                includePatterns.Remove(urlPattern);
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Notifies even when the list was already empty.
        /// </summary>
        public void ClearIncludePatterns()
        {
            includePatterns.Clear();
            NotifyStateChanged();
        }

        public event Action OnChange;
        private void NotifyStateChanged() => OnChange?.Invoke();
    }
}
