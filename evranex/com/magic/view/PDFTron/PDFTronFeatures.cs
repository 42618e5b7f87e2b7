/*
 * Holds a flat set of boolean switches, each an independent auto-property initialized to true. A
 * freshly constructed instance therefore has every switch on, and callers turn single entries off
 * by assigning false. No property reads or writes another, nothing is validated, and no logic runs
 * beyond the initializers, so the order in which properties are set has no effect.
 */
namespace evranex.com.magic.view.PDFTron
{
	public class PDFTronFeatures
	{
		/// <summary>
		/// Every initializer runs before any object-initializer assignment. For example, new
		/// PDFTronFeatures { ShowShareOption = false } gives false for that flag and leaves all the
		/// others true.
		/// </summary>
		public bool DefaultFavoriteToolbar { get; set; } = true;
		public bool ShowShareOption { get; set; } = true;
		/// <summary>
		/// Upper-case entries are interleaved with the Show and Default entries. Their position in
		/// the class has no effect on any value.
		/// </summary>
		public bool CHECKBOX { get; set; } = true;
		public bool POLYGON { get; set; } = true;
		public bool ShowSaveCopyOption { get; set; } = true;
		public bool RECT_AREA { get; set; } = true;
		public bool ShowPrintOption { get; set; } = true;
		public bool POLY_CLOUD { get; set; } = true;
		public bool ShowPageNumberIndicator { get; set; } = true;
		/// <summary>
		/// Any property not assigned after construction keeps its initializer value of true, so
		/// omitting a flag means it stays on.
		/// </summary>
		public bool ShowUSERCROP { get; set; } = true;
		public bool SIGNATURE { get; set; } = true;
		public bool DefaultPrepareFormToolbar { get; set; } = true;
		public bool DefaultAnnotateToolbar { get; set; } = true;
		public bool COMBO_BOX { get; set; } = true;
		public bool AREA { get; set; } = true;
		public bool IMAGE { get; set; } = true;
		public bool ShowCropOption { get; set; } = true;
		public bool ShowSearchView { get; set; } = true;
		public bool STAMP { get; set; } = true;
		public bool ShowToolbarSwitcher { get; set; } = true;
		/// <summary>
		/// ShowREFLOW and ShowReflowOption further down are separate properties with their own
		/// storage, so assigning one leaves the other unchanged.
		/// </summary>
		public bool ShowREFLOW { get; set; } = true;
		public bool ShowAppBar { get; set; } = true;
		public bool SQUARE { get; set; } = true;
		/// <summary>
		/// C# names are case-sensitive, so ShowBottomToolbar and SHOWBOTTOMTOOLBAR below are two
		/// distinct flags. Setting ShowBottomToolbar to false still leaves SHOWBOTTOMTOOLBAR at
		/// true.
		/// </summary>
		public bool ShowBottomToolbar { get; set; } = true;
		public bool ShowAnnotationsList { get; set; } = true;
		public bool ShowDoubleView { get; set; } = true;
		public bool FREE_TEXT { get; set; } = true;
		public bool DOT { get; set; } = true;
		public bool DefaultPensToolbar { get; set; } = true;
		public bool CIRCLE { get; set; } = true;
		public bool TEXT_REDACTION { get; set; } = true;
		public bool CUSTOM_UNCHECKABLE { get; set; } = true;
		public bool ADD_PAGE { get; set; } = true;
		public bool DATE { get; set; } = true;
		public bool TEXT_STRIKEOUT { get; set; } = true;
		public bool TEXT_SQUIGGLY { get; set; } = true;
		public bool DefaultViewToolbar { get; set; } = true;
		public bool MULTI_SELECT { get; set; } = true;
		public bool ShowDocumentSettingsOption { get; set; } = true;
		public bool ShowOutlineList { get; set; } = true;
		public bool PERIMETER { get; set; } = true;
		public bool ShowCOLORMODE { get; set; } = true;
		public bool FREE_TEXT_SPACING { get; set; } = true;
		public bool ATTACHMENT { get; set; } = true;
		public bool UNDO { get; set; } = true;
		public bool ShowDocumentSlider { get; set; } = true;
		public bool ShowFACING_COVER { get; set; } = true;
		public bool INK { get; set; } = true;
		public bool DefaultFillAndSignToolbar { get; set; } = true;
		public bool ShowSingleView { get; set; } = true;
		public bool EDIT_TOOLBAR { get; set; } = true;
		public bool LASSO_SELECT { get; set; } = true;
		public bool DefaultDrawToolbar { get; set; } = true;
		public bool TEXT_UNDERLINE { get; set; } = true;
		public bool CHECKMARK { get; set; } = true;
		public bool ShowEditPagesOption { get; set; } = true;
		public bool ARROW { get; set; } = true;
		public bool LINE { get; set; } = true;
		public bool REDO { get; set; } = true;
		public bool SOUND { get; set; } = true;
		public bool LINK { get; set; } = true;
		public bool TEXT_FIELD { get; set; } = true;
		public bool CUSTOM_CHECKABLE { get; set; } = true;
		public bool SEARCH_REDACTION { get; set; } = true;
		public bool FREE_HIGHLIGHT { get; set; } = true;
		public bool RECT_REDACTION { get; set; } = true;
		public bool POLYLINE { get; set; } = true;
		public bool LIST_BOX { get; set; } = true;
		/// <summary>
		/// ShowTopToolbar and SHOWTOPTOOLBAR further down are likewise independent, and each must
		/// be assigned on its own.
		/// </summary>
		public bool ShowTopToolbar { get; set; } = true;
		public bool ShowReflowOption { get; set; } = true;
		public bool ShowThumbnailView { get; set; } = true;
		public bool DefaultMeasureToolbar { get; set; } = true;
		public bool ShowAnnotationToolbarLabel { get; set; } = true;
		public bool STICKY_NOTE { get; set; } = true;
		public bool ERASER { get; set; } = true;
		public bool ShowUserBookmarksList { get; set; } = true;
		public bool SHOWROTATION { get; set; } = true;
		public bool ShowBookmarksView { get; set; } = true;
		public bool CALLOUT { get; set; } = true;
		public bool SHOWBOTTOMTOOLBAR { get; set; } = true;
		public bool SIGNATURE_FIELD { get; set; } = true;
		public bool TEXT_HIGHLIGHT { get; set; } = true;
		public bool PAGE_REDACTION { get; set; } = true;
		public bool RADIO_BUTTON { get; set; } = true;
		public bool CROSS { get; set; } = true;
		public bool DefaultRedactionToolbar { get; set; } = true;
		public bool DefaultInsertToolbar { get; set; } = true;
		public bool SMART_PEN { get; set; } = true;
		public bool SHOWTOPTOOLBAR { get; set; } = true;
		public bool NAVIGATION { get; set; } = true;
		public bool PAN { get; set; } = true;
		public bool RULER { get; set; } = true;
		/// <summary>
		/// To keep a default instance fully enabled, a new entry needs the same = true initializer.
		/// Without it, the bool default of false applies.
		/// </summary>
		public bool ShowFileAttachmentOption { get; set; } = true;
	}
}
