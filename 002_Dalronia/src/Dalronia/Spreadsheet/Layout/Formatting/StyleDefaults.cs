/*
 * Declares StyleDefaults as an empty class with no fields or members.
 */
namespace Dalronia.Spreadsheet.Layout.Formatting {
    class StyleDefaults {

    }
}
