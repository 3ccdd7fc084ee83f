/*
 * Declares four event handler signatures for filter events and two string contracts: a matcher
 * that answers yes or no, and an encoder with a matching decode.
 */
namespace Dalronia.Streams {

    public delegate void FilterChangedHandler(object sender, FilterArgs e);

    public delegate void FilterAppliedHandler(object sender, ItemArgs e);

    public delegate void FilterRemovedHandler(object sender, ItemEventArgs e);

    public delegate void FilterResetHandler(object sender, ItemEventArgs e);

    public interface IStringMatcher {
        bool IsMatch(string value);
    }

    public interface IStringEncoder {
        string Encode(string value);
        string Decode(string value);
    }
}
