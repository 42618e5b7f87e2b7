// Stand-in for PDFTron PDFNet's WPF tools library (pdftron.PDF.Tools: ToolManager, Tool,
// AnnotEdit, ColorPicker): keeps the current tool and the selected annotations and raises the
// tool manager's events when they change or when selected annotations are deleted. With nothing
// drawn on screen there is no pointer input, so no annotation is drawn or moved here.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pdftron.PDF.Tools
{
    public delegate void AnnotationModificationHandler(Annot annotation);

    public delegate void AnnotationSelectionChanged();

    public delegate void ToolModeChangedHandler(ToolManager.ToolType newToolType);

    public class ToolManager
    {
        public enum ToolType
        {
            e_pan,
            e_text_select_structure,
            e_text_select_rectangle,
            e_annot_edit,
            e_line,
            e_arrow,
            e_rect,
            e_ellipse,
            e_polyline,
            e_polygon,
            e_ink,
            e_text_highlight,
            e_text_underline,
            e_text_strikeout,
            e_text_squiggly,
            e_free_text,
            e_text,
            e_sticky_note,
            e_annot_create_circle,
            e_annot_create_line,
            e_annot_create_polygon,
            e_annot_create_polyline,
            e_annot_create_rect,
            e_annot_create_sticky_note,
            e_annot_create_text_highlight,
            e_annot_create_text_squiggly,
            e_free_hand,
            e_rectangular_annot_link
        }

        public event AnnotationSelectionChanged SelectedAnnotationsChanged;
        public event AnnotationModificationHandler AnnotationRemoved;
        public event ToolModeChangedHandler ToolModeChanged;
#pragma warning disable CS0067 // raised by drawing and editing on the page, which the stand-in has none of
        public event AnnotationModificationHandler AnnotationAdded;
        public event AnnotationModificationHandler AnnotationEdited;
        public event AnnotationModificationHandler AnnotationNoteChanged;
#pragma warning restore CS0067

        /// <summary>
        /// Starts with the pan tool and nothing selected.
        /// </summary>
        public ToolManager(PDFViewWPF view)
        {
            CurrentTool = new Tool(this, ToolType.e_pan);
            SelectedAnnotations = new List<Annot>();
        }

        public Tool CurrentTool { get; private set; }

        public List<Annot> SelectedAnnotations { get; private set; }

        /// <summary>
        /// Makes the tool of the given mode current (an AnnotEdit for e_annot_edit) and raises
        /// ToolModeChanged. The selection is kept.
        /// </summary>
        public Tool CreateTool(ToolType mode, Tool current_tool = null, bool locked = false)
        {
            CurrentTool = mode == ToolType.e_annot_edit ? new AnnotEdit(this) : new Tool(this, mode);
            if (ToolModeChanged != null)
            {
                ToolModeChanged(mode);
            }
            return CurrentTool;
        }

        internal void OnSelectedAnnotationsChanged()
        {
            if (SelectedAnnotationsChanged != null)
            {
                SelectedAnnotationsChanged();
            }
        }

        internal void OnAnnotationRemoved(Annot annot)
        {
            if (AnnotationRemoved != null)
            {
                AnnotationRemoved(annot);
            }
        }
    }

    public class Tool
    {
        internal readonly ToolManager _toolManager;

        internal Tool(ToolManager toolManager, ToolManager.ToolType mode)
        {
            _toolManager = toolManager;
            ToolMode = mode;
        }

        public ToolManager.ToolType ToolMode { get; private set; }
    }

    public class AnnotEdit : Tool
    {
        internal AnnotEdit(ToolManager toolManager)
            : base(toolManager, ToolManager.ToolType.e_annot_edit)
        {
        }

        /// <summary>
        /// Replaces the selection with the given annotations (each with its page number).
        /// </summary>
        public void SelectAnnotations(List<Tuple<Annot, int>> annots)
        {
            _toolManager.SelectedAnnotations.Clear();
            foreach (Tuple<Annot, int> annot in annots)
            {
                _toolManager.SelectedAnnotations.Add(annot.Item1);
            }
            _toolManager.OnSelectedAnnotationsChanged();
        }

        public void AddSelection(Annot annot, int pageNumber)
        {
            _toolManager.SelectedAnnotations.Add(annot);
            _toolManager.OnSelectedAnnotationsChanged();
        }

        public void RemoveSelection(Annot annot)
        {
            _toolManager.SelectedAnnotations.Remove(annot);
            _toolManager.OnSelectedAnnotationsChanged();
        }

        /// <summary>
        /// Takes the selected annotations off their pages, raising AnnotationRemoved for each,
        /// then raises SelectedAnnotationsChanged for the now empty selection.
        /// </summary>
        public void DeleteSelectedAnnotations()
        {
            List<Annot> deleted = new List<Annot>(_toolManager.SelectedAnnotations);
            _toolManager.SelectedAnnotations.Clear();
            foreach (Annot annot in deleted)
            {
                annot._page._annots.RemoveAll(a => a._xml == annot._xml);
                _toolManager.OnAnnotationRemoved(annot);
            }
            _toolManager.OnSelectedAnnotationsChanged();
        }
    }

    /// <summary>
    /// Keeps a colour and raises ValueChanged when it is set; it draws no palette.
    /// </summary>
    public class ColorPicker : Control
    {
        private Color _value = Colors.Black;

        public event RoutedEventHandler ValueChanged;

        public Color Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                if (ValueChanged != null)
                {
                    ValueChanged(this, new RoutedEventArgs());
                }
            }
        }
    }
}
