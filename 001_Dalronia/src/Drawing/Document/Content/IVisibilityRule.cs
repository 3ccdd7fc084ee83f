/*
 * Declares a visibility rule with Show and Print flags and a test against VisibilityOptions.
 */
namespace Dalronia.Drawing.Document.Content {
    internal interface IVisibilityRule {
        bool Show { get; }
        bool Print { get; }
        bool Visible(VisibilityOptions options);
    }
}
