/*
 * Holds one title string, which can be set only through the constructor.
 */
using System.Runtime.CompilerServices;

namespace CMIOApp.Model
{
    public class DataItem
    {
        public DataItem(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }
}
