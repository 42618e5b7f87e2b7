/*
 * Connects a PDFTron viewer and its ToolManager to a side panel holding a tool picker list, a list
 * of the document's annotations, and property editors for one selected annotation. Once
 * EnableAnnotationTools has supplied the viewer and tool manager, ToolManager events rebuild the
 * annotation list, mirror the active tool and selection into the panel, and turn every add, edit
 * or delete into XFDF that is raised through the static SendAnnotation event with an ADD, UPDATE
 * or DELETE command. Editor handlers write changes into CurrentMarkup, regenerate its appearance,
 * repaint the page and then raise an UPDATE. Two flags suppress these handlers while controls are
 * being filled from the tool manager, so that filling them is not echoed back as a user edit.
 * m_annot_list is kept index-aligned with annotlistbox items, so a list index maps straight to an
 * annotation and its page.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using pdftron.FDF;
using pdftron.PDF;
using pdftron.PDF.Annots;
using pdftron.PDF.Tools;
using evranex.com.magic.events;
namespace evranex.com.magic.view.PDFTron.Controls
{
    /// <summary>
    /// Interaction logic for AnnotationsControl.xaml
    /// </summary>
    public partial class AnnotationsControl : UserControl
    {
        /// <summary>
        /// Static, so subscribers receive annotations from every instance of this control;
        /// SendAnnotationData raises it with a null sender and a CustomDataEventArgs whose Data is
        /// XFDF for one annotation and whose Command is ADD, UPDATE or DELETE.
        /// </summary>
        public static event EventHandler SendAnnotation;
        /// <summary>
        /// Set by EnableAnnotationTools; LoadAnnotList, SendAnnotationData and the editor handlers
        /// dereference this and CurrentToolManager, so that method has to run before any of them.
        /// </summary>
        public PDFViewWPF CurrentViewer { get; set; }
        public ToolManager CurrentToolManager { get; set; }
        /// <summary>
        /// SelectedAnnotation, CurrentMarkup and PageNumber are assigned only when the tool manager
        /// reports exactly one selected annotation, and they keep their last values after the
        /// selection is cleared.
        /// </summary>
        public Annot SelectedAnnotation { get; set; }
        public Markup CurrentMarkup { get; set; }
        /// <summary>
        /// Page of the selected annotation as found in m_annot_list, or -1 when it is not listed;
        /// passed to CurrentViewer.Update after each edit.
        /// </summary>
        public int PageNumber { get; set; }
        /// <summary>
        /// Index of the tool last picked in listbox_annots, set when the user chooses a tool there.
        /// </summary>
        internal int i_toolmode;
        /// <summary>
        /// Pairs an annotation with the 1-based page number it was read from, so a list row can
        /// lead back to both.
        /// </summary>
        struct PageAnnot
        {
            public int pagenum;
            public Annot annot;
            public PageAnnot(int pagenum, Annot annot)
            {
                this.pagenum = pagenum;
                this.annot = annot;
            }
        }
        /// <summary>
        /// The three pickers are built in code and placed into XAML containers by the constructor;
        /// their ValueChanged handlers write line, fill and text-markup colours.
        /// </summary>
        ColorPicker m_picker_line;
        ColorPicker m_picker_fill;
        ColorPicker m_picker_color;
        /// <summary>
        /// Modifier-key state, recomputed from Keyboard.Modifiers at the start of each handler that
        /// sets it.
        /// </summary>
        bool m_control_down;
        bool m_shift_down;
        /// <summary>
        /// True while CurrentToolManager_SelectedAnnotationsChanged fills the editors and the list;
        /// editor handlers and annotlistbox_SelectionChanged test it so that programmatic value
        /// changes write nothing to the annotation, send no UPDATE and do not re-select in the tool
        /// manager.
        /// </summary>
        bool m_selection_from_ToolManager;
        /// <summary>
        /// XFDF of the single selected annotation, refreshed on each single selection.
        /// </summary>
        string data;
        /// <summary>
        /// Rebuilt by LoadAnnotList; element i always describes annotlistbox.Items[i], which
        /// selection code relies on when turning list indices into annotations. Null until
        /// LoadAnnotList first runs.
        /// </summary>
        List<PageAnnot> m_annot_list;

        /// <summary>
        /// Set only while CurrentToolManager_ToolModeChanged moves the selection of listbox_annots,
        /// so listbox_annots_SelectionChanged does not call CreateTool for a tool that is already
        /// active.
        /// </summary>
        private bool _ChangedFromToolManager;

        #region Annnotation Tools


        /// <summary>
        /// Builds the three colour pickers, puts each into its XAML host panel and hooks its
        /// ValueChanged handler; the viewer and tool manager are not known yet.
        /// </summary>
        public AnnotationsControl()
        {
            InitializeComponent();

            m_picker_line = new ColorPicker();
            line_color_picker.Children.Add(m_picker_line);
            m_picker_line.ValueChanged += new RoutedEventHandler(m_picker_line_ValueChanged);

            m_picker_fill = new ColorPicker();
            fill_color_picker.Children.Add(m_picker_fill);
            m_picker_fill.ValueChanged += new RoutedEventHandler(m_picker_fill_ValueChanged);

            m_picker_color = new ColorPicker();
            text_markup_color_picker.Children.Add(m_picker_color);
            m_picker_color.ValueChanged += new RoutedEventHandler(m_picker_color_ValueChanged);          
        }
        /// <summary>
        /// Stores the viewer first because LoadAnnotList reads CurrentViewer, fills the list,
        /// expands the annotations section, and then subscribes to the tool manager events that
        /// keep the panel and SendAnnotation listeners in step.
        /// </summary>
        public void EnableAnnotationTools(PDFViewWPF view, ToolManager toolManager)
        {
            CurrentViewer = view; // Keep a reference for performing annotation editing operations

            CurrentToolManager = toolManager;

            ctrl_viewer.IsEnabled = true;
            
            LoadAnnotList();

            m_annots.IsExpanded = true;

            CurrentToolManager.SelectedAnnotationsChanged += new AnnotationSelectionChanged(CurrentToolManager_SelectedAnnotationsChanged);
            CurrentToolManager.AnnotationAdded += new AnnotationModificationHandler(CurrentToolManager_AnnotationAdded);
            CurrentToolManager.AnnotationRemoved += new AnnotationModificationHandler(CurrentToolManager_AnnotationRemoved);
            CurrentToolManager.AnnotationEdited += new AnnotationModificationHandler(CurrentToolManager_AnnotationEdited);
            CurrentToolManager.ToolModeChanged += new ToolModeChangedHandler(CurrentToolManager_ToolModeChanged);
            CurrentToolManager.AnnotationNoteChanged += new AnnotationModificationHandler(CurrentToolManager_AnnotationNoteChanged);
        }

        /// <summary>
        /// An edited annotation is sent as UPDATE; unlike a note change, the list is not rebuilt
        /// here.
        /// </summary>
        private void CurrentToolManager_AnnotationEdited(Annot annotation)
        {
            SendAnnotationData(annotation, "UPDATE");
        }
        /// <summary>
        /// Mirrors the active tool into listbox_annots. The indices here are the inverse of those
        /// in listbox_annots_SelectionChanged and must match the order of the list's items; the
        /// switch reads CurrentTool.ToolMode rather than the newToolType argument.
        /// </summary>
        private void CurrentToolManager_ToolModeChanged(ToolManager.ToolType newToolType)
        {

            // Raised before changing SelectedIndex so listbox_annots_SelectionChanged ignores this
            // programmatic change, and cleared again at the end of the method.
            _ChangedFromToolManager = true;

            switch (CurrentToolManager.CurrentTool.ToolMode)
            {
                case ToolManager.ToolType.e_annot_create_circle:
                    listbox_annots.SelectedIndex = 0;
                    break;
                case ToolManager.ToolType.e_annot_create_line:
                    listbox_annots.SelectedIndex = 1;
                    break;
                case ToolManager.ToolType.e_annot_create_polygon:
                    listbox_annots.SelectedIndex = 2;
                    break;
                case ToolManager.ToolType.e_annot_create_polyline:
                    listbox_annots.SelectedIndex = 3;
                    break;
                case ToolManager.ToolType.e_annot_create_rect:
                    listbox_annots.SelectedIndex = 4;
                    break;
                case ToolManager.ToolType.e_free_hand:
                    listbox_annots.SelectedIndex = 5;
                    break;
                case ToolManager.ToolType.e_annot_create_text_highlight:
                    listbox_annots.SelectedIndex = 6;
                    break;
                case ToolManager.ToolType.e_rectangular_annot_link:
                    listbox_annots.SelectedIndex = 7;
                    break;
                case ToolManager.ToolType.e_annot_create_text_squiggly:
                    listbox_annots.SelectedIndex = 8;
                    break;
                // Any tool not offered in the list, such as the edit tool, clears the list's
                // selection.
                default:
                    listbox_annots.SelectedIndex = -1;
                    break;
            }

            _ChangedFromToolManager = false;
        }
        /// <summary>
        /// Sends DELETE for the removed annotation, rebuilds the list without it, and hides both
        /// editor sections because no single annotation is selected any more.
        /// </summary>
        private void CurrentToolManager_AnnotationRemoved(Annot annotation)
        {
            // The payload is an extract of the annotation passed in.
            SendAnnotationData(annotation, "DELETE");
            LoadAnnotList();

            m_appearance.Visibility = Visibility.Collapsed;
            m_general.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sends ADD, then rebuilds the list so the new annotation appears in its page position.
        /// </summary>
        private void CurrentToolManager_AnnotationAdded(Annot annotation)
        {
            SendAnnotationData(annotation, "ADD");

            LoadAnnotList();
        }

        /// <summary>
        /// A note change is sent as UPDATE and the list is rebuilt so the entry shows the new
        /// contents.
        /// </summary>
        private void CurrentToolManager_AnnotationNoteChanged(Annot annotation)
        {
            SendAnnotationData(annotation, "UPDATE");
            LoadAnnotList();
        }
        /// <summary>
        /// Pulls the tool manager's selection into the panel. With exactly one annotation it stores
        /// its XFDF, shows the editors and loads each from the annotation; with none or several it
        /// hides the editors and matches the list's selection to the tool manager's. A null
        /// selection leaves the panel unchanged.
        /// </summary>
        private void CurrentToolManager_SelectedAnnotationsChanged()
        {
            if (CurrentToolManager.SelectedAnnotations == null)
                return;

            // Everything below changes control values whose handlers would otherwise write back to
            // the annotation; the flag makes those handlers return early.
            m_selection_from_ToolManager = true;

            if (CurrentToolManager.SelectedAnnotations.Count == 1)
            {
                SelectedAnnotation = CurrentToolManager.SelectedAnnotations[0];
                ArrayList list = new ArrayList();
                list.Add(SelectedAnnotation);
                // The XFDF for a single selected annotation is stored here.
                FDFDoc fdfDoc = CurrentViewer.GetDoc().FDFExtract(list);
                data = fdfDoc.SaveAsXFDF();

                m_appearance.Visibility = Visibility.Visible;
                m_general.Visibility = Visibility.Visible;

                // Must run before the visibility checks further down, because it decides which
                // panels are shown for this annotation type.
                CheckAnnotType(SelectedAnnotation);

                CurrentMarkup = new Markup(SelectedAnnotation);

                // Besides returning the page, this selects the matching list row; the resulting
                // annotlistbox_SelectionChanged returns at once because the flag is set. Returns
                // -1 when the annotation was filtered out of the list.
                PageNumber = GetAnnotationPageNumFromSelection();

                m_annot_type_field.Text = GetAnnotType(SelectedAnnotation);

                if (LineStylePanel.Visibility == Visibility.Visible)
                {
                    // Only filled when the panel is visible; DashPatternToChoice turns the
                    // border's dash array into a combo box index.
                    line_style_box.SelectedIndex = DashPatternToChoice(CurrentMarkup.GetBorderStyle());
                }

                if (StrokeThicknessPanel.Visibility == Visibility.Visible)
                {
                    // The slider's handler sees the flag and does not write this width back.
                    m_thickness_slider.Value = CurrentMarkup.GetBorderStyle().width;
                }

                m_opacity_slider.Value = CurrentMarkup.GetOpacity();

                m_subject.Text = CurrentMarkup.GetSubject();
                m_author.Text = CurrentMarkup.GetTitle();

                DateConverter dateConverter = new DateConverter();
                // DateConverter ignores the target type and culture arguments and always returns a
                // string.
                m_dateCreated.Text = (string)dateConverter.Convert(CurrentMarkup.GetCreationDates(), m_dateCreated.Text.GetType(), null, System.Globalization.CultureInfo.CurrentCulture);
                m_dateModified.Text = (string)dateConverter.Convert(CurrentMarkup.GetDate(), m_dateModified.Text.GetType(), null, System.Globalization.CultureInfo.CurrentCulture);

                // The ending-style combo boxes exist only for line and polyline annotations, which
                // CheckAnnotType shows LinePanel for.
                if (CurrentMarkup.GetType() == Annot.Type.e_Line || CurrentMarkup.GetType() == Annot.Type.e_PolyLine)
                {
                    LineStyleStartConvertBack(line_begin_style_box);
                    LineStyleEndConvertBack(line_end_style_box);
                }
            }
            else
            {
                //General Annotation Information
                m_appearance.Visibility = Visibility.Collapsed;
                m_general.Visibility = Visibility.Collapsed;

                // With nothing selected the list is cleared; the loop below then removes any row
                // still selected.
                if (CurrentToolManager.SelectedAnnotations.Count == 0)
                {
                    annotlistbox.UnselectAll();
                }

                // Selects exactly the rows whose annotations are in the tool manager's selection,
                // which covers multi-selection made on the page.
                AddRemoveItemsFromAnnotListBox();
            }

            m_selection_from_ToolManager = false;
        }
        /// <summary>
        /// Walks m_annot_list by index and relies on it matching annotlistbox.Items one to one,
        /// adding or removing each row from the list's selection depending on whether the tool
        /// manager holds its annotation.
        /// </summary>
        private void AddRemoveItemsFromAnnotListBox()
        {
            for (int i = 0; i < m_annot_list.Count; i++)
            {
                if (CurrentToolManager.SelectedAnnotations.Contains(m_annot_list[i].annot))
                {
                    annotlistbox.SelectedItems.Add(annotlistbox.Items[i]);
                }
                else
                {
                    annotlistbox.SelectedItems.Remove(annotlistbox.Items[i]);
                }
            }
        }
        /// <summary>
        /// Turns a tool picked in listbox_annots into CreateTool. Skipped for programmatic changes
        /// and when nothing was added, such as when the selection is reset to -1.
        /// </summary>
        private void listbox_annots_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_ChangedFromToolManager && e.AddedItems.Count > 0)
            {
                // These indices must stay the same as the ones CurrentToolManager_ToolModeChanged
                // assigns.
                i_toolmode = listbox_annots.SelectedIndex;

                switch (i_toolmode)
                {
                    case 0:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_create_circle);
                        break;
                    case 1:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_create_line);
                        break;
                    case 2:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_create_polygon);
                        break;
                    case 3:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_create_polyline);
                        break;
                    case 4:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_create_rect);
                        break;
                    case 5:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_free_hand);
                        break;
                    case 6:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_create_text_highlight);
                        break;
                    case 7:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_rectangular_annot_link);
                        break;
                    case 8:
                        CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_create_text_squiggly);
                        break;
                }
            }
        }
        /// <summary>
        /// Applies the slider width to the border. The order matters: set the border, regenerate
        /// the appearance, repaint the page, then send UPDATE so the XFDF carries the new width.
        /// </summary>
        private void m_thickness_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {

                Annot.BorderStyle border = CurrentMarkup.GetBorderStyle();
                // The width is only written for a solid border or one that has a dash array; any
                // other border leaves the annotation unchanged and nothing is sent.
                if (border.border_style == Annot.BorderStyle.Style.e_solid || border.dash != null)
                {
                    border.width = e.NewValue;
                    CurrentMarkup.SetBorderStyle(border);

                    CurrentMarkup.RefreshAppearance();
                    CurrentViewer.Update(CurrentMarkup, PageNumber);

                    SendAnnotationData(SelectedAnnotation, "UPDATE");
                }
            }
        }
        /// <summary>
        /// Writes opacity straight from the slider, then refreshes, repaints and sends UPDATE in
        /// the same order as the thickness handler.
        /// </summary>
        private void m_opacity_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {
                CurrentMarkup.SetOpacity(e.NewValue);

                CurrentMarkup.RefreshAppearance();
                CurrentViewer.Update(CurrentMarkup, PageNumber);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
            }
        }
        /// <summary>
        /// Writes the fill picker's colour as the interior colour. WPF channels run 0 to 255 and
        /// ColorPt takes 0.0 to 1.0, so each is divided by 255.0: R 255 gives 1.0 and R 128 gives
        /// about 0.502.
        /// </summary>
        private void m_picker_fill_ValueChanged(object sender, RoutedEventArgs e)
        {
            //If NOT from ToolManager
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {
                // Transparent is passed with a component count of 0; any other colour goes through
                // with 3 components, RGB.
                if (m_picker_fill.Value == Colors.Transparent)
                {
                    CurrentMarkup.SetInteriorColor(new ColorPt(m_picker_fill.Value.R / 255.0, m_picker_fill.Value.G / 255.0, m_picker_fill.Value.B / 255.0), 0);

                }
                else
                {
                    CurrentMarkup.SetInteriorColor(new ColorPt(m_picker_fill.Value.R / 255.0, m_picker_fill.Value.G / 255.0, m_picker_fill.Value.B / 255.0), 3);
                }

                CurrentMarkup.RefreshAppearance();
                CurrentViewer.Update(CurrentMarkup, PageNumber);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
            }
        }
        /// <summary>
        /// Same conversion as the fill picker, applied to the annotation's main colour; transparent
        /// uses a count of 0, others use the SetColor overload without a count.
        /// </summary>
        private void m_picker_line_ValueChanged(object sender, RoutedEventArgs e)
        {
            //if NOT from ToolManger
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {
                if (m_picker_line.Value == Colors.Transparent)
                {
                    CurrentMarkup.SetColor(new ColorPt(m_picker_line.Value.R / 255.0, m_picker_line.Value.G / 255.0, m_picker_line.Value.B / 255.0), 0);
                }
                else
                {
                    CurrentMarkup.SetColor(new ColorPt(m_picker_line.Value.R / 255.0, m_picker_line.Value.G / 255.0, m_picker_line.Value.B / 255.0));
                }

                CurrentMarkup.RefreshAppearance();
                CurrentViewer.Update(CurrentMarkup, PageNumber);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
            }           
        }
        /// <summary>
        /// Writes the text-markup picker's colour to the main colour with the same 0 to 255 to 0.0
        /// to 1.0 conversion and the same transparent case as the line picker.
        /// </summary>
        private void m_picker_color_ValueChanged(object sender, RoutedEventArgs e)
        {
            //If NOT from ToolManager
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {
                if (m_picker_color.Value == Colors.Transparent)
                {
                    CurrentMarkup.SetColor(new ColorPt(m_picker_color.Value.R / 255.0, m_picker_color.Value.G / 255.0, m_picker_color.Value.B / 255.0), 0);
                }
                else
                {
                    CurrentMarkup.SetColor(new ColorPt(m_picker_color.Value.R / 255.0, m_picker_color.Value.G / 255.0, m_picker_color.Value.B / 255.0));
                }

                CurrentMarkup.RefreshAppearance();
                CurrentViewer.Update(CurrentMarkup, PageNumber);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
            }
        }
        /// <summary>
        /// Runs on every keystroke, so each character typed sends its own UPDATE and rebuilds the
        /// list.
        /// </summary>
        private void m_subject_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {
                CurrentMarkup.SetSubject(m_subject.Text);
                SendAnnotationData(SelectedAnnotation, "UPDATE");
                LoadAnnotList();
            }
        }
        /// <summary>
        /// The author box edits the markup title, which is the bold first line of each list entry,
        /// so the list is rebuilt to show it.
        /// </summary>
        private void m_author_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {
                CurrentMarkup.SetTitle(m_author.Text);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
                LoadAnnotList();
            }
        }

        /// <summary>
        /// Reads the starting ending style of the selected line through a Line object and sets the
        /// matching combo index; the combo's own handler ignores this while the selection flag is
        /// set.
        /// </summary>
        private void LineStyleStartConvertBack(ComboBox box)
        {
            Line line = new Line(SelectedAnnotation);
            Line.EndingStyle line_style = line.GetStartStyle();
            PerformActionBasedOnStyle(line_style, box);
        }
        /// <summary>
        /// The end-of-line counterpart of LineStyleStartConvertBack, reading GetEndStyle instead.
        /// </summary>
        private void LineStyleEndConvertBack(ComboBox box)
        {
            Line line = new Line(SelectedAnnotation);
            Line.EndingStyle line_style = line.GetEndStyle();
            PerformActionBasedOnStyle(line_style, box);
        }
        /// <summary>
        /// Maps an ending style to its combo box position; the order here must match the items in
        /// both ending combo boxes and the tags their handlers switch on. A style not listed leaves
        /// the box unchanged.
        /// </summary>
        private void PerformActionBasedOnStyle(Line.EndingStyle style, ComboBox box)
        {
            switch (style)
            {
                case Line.EndingStyle.e_Square:
                    box.SelectedIndex = 0;
                    break;
                case Line.EndingStyle.e_Circle:
                    box.SelectedIndex = 1;
                    break;
                case Line.EndingStyle.e_Diamond:
                    box.SelectedIndex = 2;
                    break;
                case Line.EndingStyle.e_OpenArrow:
                    box.SelectedIndex = 3;
                    break;
                case Line.EndingStyle.e_ClosedArrow:
                    box.SelectedIndex = 4;
                    break;
                case Line.EndingStyle.e_Butt:
                    box.SelectedIndex = 5;
                    break;
                case Line.EndingStyle.e_ROpenArrow:
                    box.SelectedIndex = 6;
                    break;
                case Line.EndingStyle.e_RClosedArrow:
                    box.SelectedIndex = 7;
                    break;
                case Line.EndingStyle.e_Slash:
                    box.SelectedIndex = 8;
                    break;
                case Line.EndingStyle.e_None:
                    box.SelectedIndex = 9;
                    break;

            }
        }
        /// <summary>
        /// Applies the starting ending style chosen by tag, e.g. t_diamond sets e_Diamond. The Line
        /// object is a view of SelectedAnnotation, so SelectedAnnotation is what gets sent. A tag
        /// not listed changes nothing, but the appearance is still refreshed and UPDATE still sent.
        /// </summary>
        private void line_begin_style_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedAnnotation != null && !m_selection_from_ToolManager)
            {

                Line line = new Line(SelectedAnnotation);

                switch (line_begin_style_box.SelectedValue.ToString())
                {
                    case "t_sq":
                        line.SetStartStyle(Line.EndingStyle.e_Square);
                        break;
                    case "t_circle":
                        line.SetStartStyle(Line.EndingStyle.e_Circle);
                        break;
                    case "t_diamond":
                        line.SetStartStyle(Line.EndingStyle.e_Diamond);
                        break;
                    case "t_openA":
                        line.SetStartStyle(Line.EndingStyle.e_OpenArrow);
                        break;
                    case "t_closedA":
                        line.SetStartStyle(Line.EndingStyle.e_ClosedArrow);
                        break;
                    case "t_butt":
                        line.SetStartStyle(Line.EndingStyle.e_Butt);
                        break;
                    case "t_revOpenA":
                        line.SetStartStyle(Line.EndingStyle.e_ROpenArrow);
                        break;
                    case "t_revClosedA":
                        line.SetStartStyle(Line.EndingStyle.e_RClosedArrow);
                        break;
                    case "t_slash":
                        line.SetStartStyle(Line.EndingStyle.e_Slash);
                        break;
                    case "t_none":
                        line.SetStartStyle(Line.EndingStyle.e_None);
                        break;
                }
              
                line.RefreshAppearance();
                CurrentViewer.Update(line, PageNumber);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
            }
        }
        /// <summary>
        /// Same tag mapping as the start handler, applied through SetEndStyle.
        /// </summary>
        private void line_end_style_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedAnnotation != null && !m_selection_from_ToolManager)
            {
                Line line = new Line(SelectedAnnotation);

                switch (line_end_style_box.SelectedValue.ToString())
                {
                    case "t_sq":
                        line.SetEndStyle(Line.EndingStyle.e_Square);
                        break;
                    case "t_circle":
                        line.SetEndStyle(Line.EndingStyle.e_Circle);
                        break;
                    case "t_diamond":
                        line.SetEndStyle(Line.EndingStyle.e_Diamond);
                        break;
                    case "t_openA":
                        line.SetEndStyle(Line.EndingStyle.e_OpenArrow);
                        break;
                    case "t_closedA":
                        line.SetEndStyle(Line.EndingStyle.e_ClosedArrow);
                        break;
                    case "t_butt":
                        line.SetEndStyle(Line.EndingStyle.e_Butt);
                        break;
                    case "t_revOpenA":
                        line.SetEndStyle(Line.EndingStyle.e_ROpenArrow);
                        break;
                    case "t_revClosedA":
                        line.SetEndStyle(Line.EndingStyle.e_RClosedArrow);
                        break;
                    case "t_slash":
                        line.SetEndStyle(Line.EndingStyle.e_Slash);
                        break;
                    case "t_none":
                        line.SetEndStyle(Line.EndingStyle.e_None);
                        break;
                }

                line.RefreshAppearance();
                CurrentViewer.Update(line, PageNumber);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
            }
        }
        /// <summary>
        /// Classifies a border into the style combo index. Traced: solid gives 0; dash {1,1} has
        /// length 2 and 1 &lt; 2, so 1; {3,1} gives 2; {5,2} gives 5; {3,1,1,1} has length 4 and 3
        /// &lt; 4, so 3; {5,2,2,2} gives 4. These are the patterns line_style_box_SelectionChanged
        /// writes, so a chosen style reads back as the same index.
        /// </summary>
        private int DashPatternToChoice(Annot.BorderStyle bs)
        {
            if (bs.border_style == Annot.BorderStyle.Style.e_solid)
            {
                return 0; //Solid
            }
            else if (bs.dash != null)
            {
                if (bs.dash.Length == 2)
                {
                    if (bs.dash[0] < 2)
                    {
                        return 1; //Dotted
                    }
                    else if (bs.dash[0] < 4)
                    {
                        return 2; //Dashed
                    }
                    else
                    {
                        return 5; //Long Dash
                    }
                }
                else if (bs.dash.Length > 2)
                {
                    if (bs.dash[0] < 4)
                    {
                        return 3; //Dash Dot
                    }
                    else
                    {
                        return 4; //Long Short
                    }
                }
            }
            // Reached by a non-solid border with no dash array, or one shorter than two entries.
            return 6; //Custom
        }
        /// <summary>
        /// Writes the chosen line style into the border using the tag of the selected item; the
        /// dash arrays here are the ones DashPatternToChoice recognises.
        /// </summary>
        private void line_style_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentMarkup != null && !m_selection_from_ToolManager)
            {
                Annot.BorderStyle border = CurrentMarkup.GetBorderStyle();

                switch (line_style_box.SelectedValue.ToString())
                {
                    case "t_solid":
                        border.border_style = Annot.BorderStyle.Style.e_solid;
                        // Solid borders get an empty dash array rather than keeping the previous
                        // pattern.
                        border.dash = new double[0];
                        break;
                    case "t_dotted":
                        border.border_style = Annot.BorderStyle.Style.e_dash;
                        border.dash = new double[] { 1, 1 };
                        break;
                    case "t_dashed":
                        border.border_style = Annot.BorderStyle.Style.e_dash;
                        border.dash = new double[] { 3, 1 };
                        break;
                    case "t_dashdot":
                        border.border_style = Annot.BorderStyle.Style.e_dash;
                        border.dash = new double[] { 3, 1, 1, 1 };
                        break;
                    case "t_longshort":
                        border.border_style = Annot.BorderStyle.Style.e_dash;
                        border.dash = new double[] { 5, 2, 2, 2 };
                        break;
                    case "t_longdash":
                        border.border_style = Annot.BorderStyle.Style.e_dash;
                        border.dash = new double[] { 5, 2 };
                        break;
                    case "t_custom":
                        // Custom returns before SetBorderStyle, so nothing is written, repainted
                        // or sent.
                        return;
                }

                CurrentMarkup.SetBorderStyle(border);

                CurrentMarkup.RefreshAppearance();
                CurrentViewer.Update(CurrentMarkup, PageNumber);

                SendAnnotationData(SelectedAnnotation, "UPDATE");
            }
        }
        /// <summary>
        /// Shows the editor panels that apply to the annotation type. Types without a case, such as
        /// FreeText, Stamp or Squiggly, fall to the default branch and have every panel hidden.
        /// </summary>
        private void CheckAnnotType(Annot a)
        {
            switch (a.GetType())
            {
                case Annot.Type.e_Circle:
                case Annot.Type.e_Square:
                case Annot.Type.e_Polygon:
                case Annot.Type.e_Ink:
                    LinePanel.Visibility = Visibility.Collapsed;
                    LineColorPanel.Visibility = Visibility.Visible;
                    FillColorPanel.Visibility = Visibility.Visible;
                    LineStylePanel.Visibility = Visibility.Visible;
                    StrokeThicknessPanel.Visibility = Visibility.Visible;
                    ColorPanel.Visibility = Visibility.Collapsed;
                    break;
                case Annot.Type.e_Line:
                case Annot.Type.e_PolyLine:
                    LinePanel.Visibility = Visibility.Visible;
                    LineColorPanel.Visibility = Visibility.Visible;
                    FillColorPanel.Visibility = Visibility.Collapsed;
                    LineStylePanel.Visibility = Visibility.Visible;
                    StrokeThicknessPanel.Visibility = Visibility.Visible;
                    ColorPanel.Visibility = Visibility.Collapsed;
                    break;
                case Annot.Type.e_Highlight:
                case Annot.Type.e_StrikeOut:
                case Annot.Type.e_Underline:
                    LinePanel.Visibility = Visibility.Collapsed;
                    LineColorPanel.Visibility = Visibility.Collapsed;
                    FillColorPanel.Visibility = Visibility.Collapsed;
                    LineStylePanel.Visibility = Visibility.Collapsed;
                    StrokeThicknessPanel.Visibility = Visibility.Visible;
                    ColorPanel.Visibility = Visibility.Visible;
                    break;
                case Annot.Type.e_Text:
                case Annot.Type.e_Caret:
                case Annot.Type.e_FileAttachment:
                case Annot.Type.e_Redact:
                case Annot.Type.e_Sound:
                    LinePanel.Visibility = Visibility.Collapsed;
                    LineColorPanel.Visibility = Visibility.Collapsed;
                    FillColorPanel.Visibility = Visibility.Collapsed;
                    LineStylePanel.Visibility = Visibility.Collapsed;
                    StrokeThicknessPanel.Visibility = Visibility.Collapsed;
                    ColorPanel.Visibility = Visibility.Visible;
                    break;
                default:
                    LinePanel.Visibility = Visibility.Collapsed;
                    LineColorPanel.Visibility = Visibility.Collapsed;
                    FillColorPanel.Visibility = Visibility.Collapsed;
                    LineStylePanel.Visibility = Visibility.Collapsed;
                    StrokeThicknessPanel.Visibility = Visibility.Collapsed;
                    ColorPanel.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        /// <summary>
        /// Rebuilds m_annot_list and the list box together, page by page and then by annotation
        /// index, so row i always matches m_annot_list[i]. Invalid, hidden, link, widget, 3D and
        /// popup annotations are skipped, and the list box selection is reset at the end.
        /// </summary>
        public void LoadAnnotList()
        {
            // Both are cleared before the null-document check, so with no document they stay empty
            // and still aligned.
            m_annot_list = new List<PageAnnot>();
            annotlistbox.Items.Clear();

            PDFDoc doc = CurrentViewer.GetDoc();

            if (doc == null)
                return;
            
            // PDF page numbers are 1-based, so the loop runs from 1 to the page count inclusive.
            for (int i = 1; i <= CurrentViewer.GetDoc().GetPageCount(); i++)
            {
                pdftron.PDF.Page page = CurrentViewer.GetDoc().GetPage(i);
                int annot_num = page.GetNumAnnots();
                for (int j = 0; j < annot_num; ++j)
                {
                    Annot annot = page.GetAnnot(j);
                    if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Link
                       || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_3D || annot.GetType() == Annot.Type.e_Popup)
                    {
                        continue;
                    }
                    m_annot_list.Add(new PageAnnot(i, annot));
                }
            }

            // Second pass: one bordered row per kept annotation, showing the title, a
            // page-and-date line and up to 80 units of wrapped contents.
            for (int i = 0; i < m_annot_list.Count; ++i)
            {
                PageAnnot pa = m_annot_list[i];
                int page_num = pa.pagenum;
                Annot annot = pa.annot;
                Markup markup = new Markup(annot);

                Border border = new Border();
                border.BorderThickness = new Thickness(0, 0, 0, 1);
                border.BorderBrush = Brushes.Black;
                border.Padding = new Thickness(5);
                // Uses the list box width at the time the list is built; a later resize does not
                // change rows that already exist.
                border.Width = annotlistbox.Width;

                StackPanel stackpanel = new StackPanel();
                border.Child = stackpanel;

                TextBlock title = new TextBlock();
                TextBlock pagetime = new TextBlock();
                TextBlock contents = new TextBlock();
                // annot_type is not added to the panel; it only becomes the row's tooltip.
                TextBlock annot_type = new TextBlock();

                stackpanel.Children.Add(title);
                stackpanel.Children.Add(pagetime);
                stackpanel.Children.Add(contents);

                title.Text = markup.GetTitle();
                DateConverter converter = new DateConverter();
                string tempdate = (string)converter.Convert(annot.GetDate(), pagetime.Text.GetType(), null, System.Globalization.CultureInfo.CurrentCulture);
                // Reads like Page 3 followed by the date as formatted by DateConverter.
                pagetime.Text = "Page " + page_num.ToString() + " " + tempdate;
                contents.Text = annot.GetContents();
                contents.MaxHeight = 80;
                contents.Width = 175;
                contents.TextWrapping = TextWrapping.Wrap;

                annot_type.Text = GetAnnotType(annot);

                // The title's whole text is the part to format, so it ends up as one bold run
                // between two empty runs.
                FormatText(ref title, markup.GetTitle(), FontWeights.Bold);

                ToolTipService.SetToolTip(stackpanel, annot_type);

                annotlistbox.Items.Add(border);
            }
            // Rebuilding always leaves no row selected.
            annotlistbox.SelectedIndex = -1;
        }
        /// <summary>
        /// Extracts only the given annotation from the current document into an FDF, saves it as an
        /// XFDF string and raises SendAnnotation with the action as the command. It reads the
        /// document as it is now, so callers run it after their changes.
        /// </summary>
        private void SendAnnotationData(Annot annotation, String action)
        {
            PDFDoc doc = CurrentViewer.GetDoc();

            ArrayList annot_list = new ArrayList();
            annot_list.Add(annotation);

            FDFDoc fdfDoc = doc.FDFExtract(annot_list);
            string fdfData = fdfDoc.SaveAsXFDF();

            CustomDataEventArgs data_args = new CustomDataEventArgs();
            data_args.Data = fdfData;
            data_args.Command = action;

            // With no subscribers the event is not raised.
            SendAnnotation?.Invoke(null, data_args);
        }
        #endregion
        #region Annotation List Box
        /// <summary>
        /// Pushes list selection into the tool manager's AnnotEdit tool, switching to the edit tool
        /// first if needed. Without Ctrl or Shift the selection is replaced; with either, only the
        /// added and removed rows are applied. A single selected row also moves the viewer to its
        /// page.
        /// </summary>
        private void annotlistbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_selection_from_ToolManager)
            {
                return;
            }

            if (CurrentToolManager.CurrentTool.ToolMode != ToolManager.ToolType.e_annot_edit)
            {
                CurrentToolManager.CreateTool(ToolManager.ToolType.e_annot_edit);
            }
            AnnotEdit annotEdit = CurrentToolManager.CurrentTool as AnnotEdit;

            m_control_down = false;
            m_shift_down = false;

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                m_control_down = true;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                m_shift_down = true;
            }

            // Runs when rows changed and either the row count differs from the tool manager's
            // selection count or as many rows were added as removed. A plain click that moves from
            // one row to another adds 1 and removes 1, so it passes even though both counts stay
            // at 1.
            if ((e.AddedItems.Count > 0 || e.RemovedItems.Count > 0) && (annotlistbox.SelectedItems.Count != CurrentToolManager.SelectedAnnotations.Count || e.AddedItems.Count == e.RemovedItems.Count))
            {
                if (m_control_down == false && m_shift_down == false) //No modifier
                {
                    SelectAnnotations(annotEdit, e);
                }
                else //Modifier, adding to selection
                {
                    AnnotEditAddRemoveItems(annotEdit, e);
                }
            }
            else
            {
                //Keep focus on the selectedItem if CTRL or SHIFT is being pressed to prevent flicker in the listbox
                annotlistbox.ScrollIntoView(annotlistbox.SelectedItem);
            }

            // SelectedIndex can index m_annot_list directly because the two are aligned.
            if (annotlistbox.SelectedItems.Count == 1)
            {
                CurrentViewer.SetCurrentPage(m_annot_list[annotlistbox.SelectedIndex].pagenum);
            }
        }
        /// <summary>
        /// Builds (annotation, page) pairs from the rows just added and hands them to
        /// AnnotEdit.SelectAnnotations; rows that were only removed are not in the new set.
        /// </summary>
        private void SelectAnnotations(AnnotEdit annotEdit, SelectionChangedEventArgs e)
        {
            List<Tuple<Annot, int>> AnnotList = new List<Tuple<Annot, int>>();

            //Readd to go through each added item in the event to select the annotations
            for (int i = 0; i < e.AddedItems.Count; ++i)
            {
                int index = annotlistbox.Items.IndexOf(e.AddedItems[i]);

                if (index < 0)
                {
                    // A row that is no longer in the list box ends the loop, so later added rows
                    // are not selected either.
                    break;
                }
                AnnotList.Add(new Tuple<Annot, int>(m_annot_list[index].annot, m_annot_list[index].pagenum));
            }

            annotEdit.SelectAnnotations(AnnotList);
        }
        /// <summary>
        /// Applies the change as a delta: removed rows leave the tool's selection first, then added
        /// rows join it with their page numbers. A row not found in the list box ends that loop.
        /// </summary>
        private void AnnotEditAddRemoveItems(AnnotEdit annotEdit, SelectionChangedEventArgs e)
        {
            //Added Remove all to the selection - Delta processing   
            for (int i = 0; i < e.RemovedItems.Count; ++i)
            {
                int index = annotlistbox.Items.IndexOf(e.RemovedItems[i]);
                if (index < 0)
                {
                    break;
                }
                annotEdit.RemoveSelection(m_annot_list[index].annot);
            }
            for (int i = 0; i < e.AddedItems.Count; ++i)
            {
                int index = annotlistbox.Items.IndexOf(e.AddedItems[i]);
                if (index < 0)
                {
                    break;
                }
                annotEdit.AddSelection(m_annot_list[index].annot, m_annot_list[index].pagenum);
            }
        }
        /// <summary>
        /// Delete with rows selected while the edit tool is active deletes the tool's selected
        /// annotations; the modifier flags are then refreshed from the keyboard.
        /// </summary>
        private void annotlistbox_KeyDown(object sender, KeyEventArgs e)
        {
            m_control_down = false;
            m_shift_down = false;

            if (annotlistbox.SelectedItems.Count > 0 && CurrentToolManager.CurrentTool.ToolMode == ToolManager.ToolType.e_annot_edit && e.Key == Key.Delete)
            {
                AnnotEdit annotEdit = CurrentToolManager.CurrentTool as AnnotEdit;
                if (annotEdit != null)
                    annotEdit.DeleteSelectedAnnotations();
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                m_control_down = true;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                m_shift_down = true;
            }
        }
        /// <summary>
        /// Refreshes the modifier flags from the keyboard when a key is released.
        /// </summary>
        private void annotlistbox_KeyUp(object sender, KeyEventArgs e)
        {
            m_control_down = false;
            m_shift_down = false;

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                m_control_down = true;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                m_shift_down = true;
            }
        }
        /// <summary>
        /// Display name for an annotation type, used for the type field and each row's tooltip; a
        /// type with no case gives an empty string.
        /// </summary>
        private String GetAnnotType(Annot a)
        {
            switch (a.GetType())
            {
                case (Annot.Type.e_Circle):         //Circle (.Circle)
                    return "Ellipse";
                case (Annot.Type.e_Highlight):      //Hightlight (.Markup)
                    return "Highlight";
                case (Annot.Type.e_Ink):            //Ink (Freehand) (.Ink)
                    return "Free Hand";
                case (Annot.Type.e_Line):           //Line (.Line)
                    return "Line";
                case (Annot.Type.e_Square):         //Square (.Square)
                    return "Rectangle";
                case (Annot.Type.e_StrikeOut):      //Strikethrough (.Markup)
                    return "Srikethrough";
                case (Annot.Type.e_Underline):      //Underline (.Markup)
                    return "Underline";
                case (Annot.Type.e_Squiggly):       //Squiggly Underline (.Markup)
                    return "Squiggly Underline";
                case (Annot.Type.e_Text):           //Sticky Note (.Text)
                    return "Sticky Note";
                case (Annot.Type.e_Stamp):          //Stamp (.Stamp)
                    return "Stamp";
                case (Annot.Type.e_Link):           //Link (.Link)
                    return "Link";
                case (Annot.Type.e_FreeText):       //Text Box (.Free Text)
                    return "Text Box";
                case (Annot.Type.e_Polygon):        //Polygon (.Polygon)
                    return "Polygon";
                case (Annot.Type.e_PolyLine):       //Polyline (.PolyLine)
                    return "Polyline";
                case (Annot.Type.e_Caret):          //Caret
                    return "Caret";
                case (Annot.Type.e_FileAttachment):
                    return "File Attachment";
                case (Annot.Type.e_Sound):
                    return "Sound";
                case (Annot.Type.e_Movie):
                    return "Movie";
                case (Annot.Type.e_Screen):
                    return "Screen";
                case (Annot.Type.e_PrinterMark):
                    return "Printer's Mark";
                case (Annot.Type.e_TrapNet):
                    return "Trap Network";
                case (Annot.Type.e_Widget):
                    return "Widget";
                case (Annot.Type.e_Watermark):
                    return "Watermark";
                case (Annot.Type.e_3D):
                    return "3D";
                case (Annot.Type.e_Redact):
                    return "Redact";
                case (Annot.Type.e_Projection):
                    return "Projection";
                case (Annot.Type.e_RichMedia):
                    return "Rich Media";
                case (Annot.Type.e_Unknown):
                    return "Unknown";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Splits the TextBlock's text into three runs: before the first occurrence of
        /// PartToFormat, that occurrence with the given weight, and the rest. The part must occur
        /// in the text. Traced with text Page 3 and part page: the first two searches ignore case,
        /// giving an empty run, a weighted Page and a run of  3.
        /// </summary>
        internal static void FormatText(ref TextBlock tb, string PartToFormat, FontWeight FontWeight)
        {
            string strTemp = tb.Text;
            tb.Inlines.Clear();
            Run run = new Run();
            run.Text = strTemp.Substring(0, strTemp.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase));
            tb.Inlines.Add(run);
            run = new Run();
            run.Text = strTemp.Substring(strTemp.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase), PartToFormat.Length);
            run.FontWeight = FontWeight;
            tb.Inlines.Add(run);
            run = new Run();
            run.Text = strTemp.Substring(strTemp.IndexOf(PartToFormat) + (PartToFormat.Length), strTemp.Length - (strTemp.IndexOf(PartToFormat) + (PartToFormat.Length)));
            tb.Inlines.Add(run);
        }
        /// <summary>
        /// Finds the selected annotation in m_annot_list and returns its page, or -1 if there is no
        /// selection or it is not listed.
        /// </summary>
        public int GetAnnotationPageNumFromSelection()
        {
            if (SelectedAnnotation != null)
            {
                for (int i = 0; i < m_annot_list.Count; ++i)
                {
                    if (m_annot_list[i].annot == SelectedAnnotation)
                    {
                        // Also selects the matching row, which is a side effect callers rely on to
                        // mirror the selection in the list.
                        annotlistbox.SelectedIndex = i;
                        return m_annot_list[i].pagenum;
                    }
                }
            }
            return -1; //Unable to get page number
        }
        #endregion
        #region ExtraConverters
        /// <summary>
        /// One-way converter: casts the value to Date and joins its fields without zero padding, so
        /// month 3, day 7, hour 9, minute 5 and second 0 give 3-7 9:5:0 after the year. ConvertBack
        /// returns UnsetValue, so it cannot parse a string back.
        /// </summary>
        [ValueConversion(typeof(Date), typeof(string))]
        public class DateConverter : IValueConverter
        {
            public object Convert(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
            {
                var date = (Date)value;
                return date.year + "-" + date.month + "-" + date.day + " " + date.hour + ":" + date.minute + ":" + date.second;
            }
            public object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
            {
                return DependencyProperty.UnsetValue;
            }
        }
        #endregion
    }
}
