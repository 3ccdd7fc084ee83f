/*
 * Declares a callback that takes any number of objects and returns a bool.
 */
namespace Dalronia.Drawing.Document.Faces {
    delegate bool DocumentCallback(params object[] items);
}
