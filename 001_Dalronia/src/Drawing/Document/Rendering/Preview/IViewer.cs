/*
 * Declares a page preview viewer with page navigation, zoom, scale, rotation, fitting, scrolling,
 * selection, search and navigation by name. Enums give the cursor, layout, tool and fit modes.
 * ViewLayout and FitMode members carry DisplayName attributes that hold their readable labels.
 */
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Document.Rendering.Preview.ComponentModel;

namespace Dalronia.Drawing.Document.Rendering.Preview {

    internal enum Cursors {
        Default = 0,
        Hand = 1,
    }

    internal interface IViewer {
        void ZoomIn();
        void ZoomOut();
        void GoToPage(int page);
        void NextPage();
        void PreviousPage();
        void FirstPage();
        void LastPage();
        int Zoom { get; set; }
        void Rotate();
        void Refresh();
        void FitToWindow();
        void SetScrollable(bool scrollable);
        void SetPages(ArrayList pages);
        void SetRotation(int angle);
        void SelectAll();
        void ClearSelection();
        void Close();
        int PageCount { get; }
        int Scale { get; set; }
        CursorKind CursorMode { get; set; }
        ViewLayout ViewMode { get; set; }
        Hashtable Context { get; set; }
        void Navigate(string name);
        PreviewHost Selection { get; set; }
        void Search(string text);
    }

    internal enum CursorKind {
        None = 0,
        Pointer = 1,
        Pan = 2,
    }

    internal enum ViewLayout {
        [DisplayName("Single Page View")]
        SinglePage = 0,
        [DisplayName("Continuous View")]
        Continuous = 1,
    }

    /// <summary>
    /// Receives mouse move, down and up events as Point2D positions.
    /// </summary>
    internal interface IPointerHandler {
        void MouseMove(Point2D point);
        void MouseDown(Point2D point);
        void MouseUp(Point2D point);
    }

    internal enum ToolMode {
        Normal = 0,
        Select = 1,
        Zoom = 2,
        Hand = 3,
        /// <summary>
        /// Annotate and Measure jump to 8 and 32, past the 0 to 3 run of the other modes, and the
        /// enum has no Flags attribute.
        /// </summary>
        Annotate = 8,
        Measure = 32,
    }

    internal enum FitMode {
        [DisplayName("Normal")]
        Normal = 0,
        [DisplayName("Fit Width")]
        FitWidth = 1,
        [DisplayName("Fit Heigth")]
        FitHeight = 2,
        [DisplayName("Fit Image")]
        FitImage = 3,
    }
}
