/*
 * Declares an internal class that has only an empty constructor.
 */
namespace Dalronia.Publisher.Paging {
    internal class PlaceholderType {
        public PlaceholderType() {
        	
        }
    }
}
