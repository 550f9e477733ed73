/*
 * Hosts a code editor and its toolbar inside a WinForms panel, and ties that editor to a script
 * module, the debug runner and the find/replace commands. Setting SourceModule loads the module's
 * text, decides whether folding is on and subscribes to the module's status and save events.
 * Compile results then become squiggly markers, and saving or a debug state change clears them.
 * Runner events can arrive off the UI thread, so they are passed to the editor's dispatcher before
 * they highlight the current line, add report markers or clear the highlight. Breakpoints share
 * the editor's line marker list with the current-line marker, and caret moves reset the three
 * search offsets; Detach undoes the subscriptions and disposes the panel.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

using System.Windows.Forms;
using System.Windows.Forms.Integration;

using Runtime.Shared;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using Builder;
using Core2;
using Controls2;
using CoreUtilities;
using DebugMarkers;
using EditorAdapters;
using EditorMarkers;
using EditorNavigation;
using Navigation;
using Optimization;
using Parsing;
using Profiling;
using ProgramModules;
using Resources;
using Syntax;

using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Document;

namespace BuilderPanels
{
    using IModuleRenderer = App.Scripting.IEditorDocument;
    using ProfilingStatement = ScriptSupport.StatementProfile;
    using ProgModule = App.Scripting.ScriptModule2;
    using ProgramModule = App.Scripting.ProjectModule;
    using ParseResultEventArgs = App.Scripting.CompilerResult;
    using ParseError = BuildTools.CompilerError;
    using ProgLoadCompletedHandler = App.Scripting.ItemEventHandler;
    [ScreenName("Editor")]
    public class EditorPanel : Panel, IModuleRenderer, IDisposable, ILocalizable, IThemeable, CellBase
    {
        #region Properties

        /// <summary>
        /// Identifier made once by GuidFactory in the constructor and never replaced afterwards.
        /// </summary>
        public string Guid
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// Only a ProgModule value loads text and hooks events. A module of any other type is
        /// stored, but the editor's text, folding and changed flag stay as they were. Detach
        /// removes the two handlers added here.
        /// </summary>
        internal ProgramModule SourceModule
        {
            get
            {
                return currentModule;
            }
            set
            {
                currentModule = value;

                if (currentModule is ProgModule)
                {
                    textEditor.ActiveDocument = currentModule as ProgModule;

                    // The text is loaded before the changed flag is reset, so whatever the load
                    // does to the flag does not last.
                    DocumentText = (currentModule as ProgModule).Source;

                    // Folding and debugging both need the module's language to support folding
                    // and, when a builder exists, its UseFolding setting to be on. CanEdit later
                    // repeats the settings check against isDebuggable.
                    var vSyntax = SyntaxRegistry.Current().GetSyntaxInfo(currentModule.ModuleLanguage);

                    var vParserSyntax = vSyntax.SupportsFolding;

                    if (BuilderManager.Instance != null)
                        vParserSyntax &= BuilderManager.Instance.BuilderSettings.UseFolding;

                    FoldingEnabled = isDebuggable = vParserSyntax; //fold toggle button will be enable only for VS-C# syntax , and if it is not disable by app config file

                    // isChanged is cleared directly, so the SetChanged(false) that follows finds
                    // no difference and raises no change event.
                    isChanged = false;
                    SetChanged(false);

                    // подписываемся на события
                    (currentModule as ProgModule).ModuleStatusChanged += OnModuleLoadCompleted;
                    (currentModule as ProgModule).Saved += OnModuleSaved;
                }
            }
        }

        /// <summary>
        /// A non-empty path loads that file into the editor unless its extension marks a compiled
        /// file. A null or empty path only stores the value and keeps the current text.
        /// </summary>
        internal string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;

                if (!string.IsNullOrEmpty(filePath))
                {
                    string vExtension = Path.GetExtension(filePath).ToLowerInvariant();
                    // Compiled files are not loaded as text. The comparison ignores case.
                    if (vExtension != ".pcm")
                        if (vExtension != ".exe")
                            if (vExtension != ".dll")
                                textEditor.Load(filePath);
                }
            }
        }

        /// <summary>
        /// Null when no builder exists; textEditor_MouseHover then skips variable evaluation and
        /// shows no value.
        /// </summary>
        private DebugSession CurrentDebugger
        {
            get
            {
                if (BuilderManager.Instance == null)
                    return null;

                return BuilderManager.Instance.ActiveDebugger;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used by the owning editors panel; parentPanel is the one activated when the debugger
        /// stops in this editor's module.
        /// </summary>
        internal EditorPanel(EditorsPanel parent, string fileName)
            : this(fileName)
        {
            parentPanel = parent;
        }

        /// <summary>
        /// The lists, search offsets and hover strings are set before the try block, so they exist
        /// even when the setup below throws. Any exception is logged and the rest of the setup is
        /// skipped.
        /// </summary>
        protected EditorPanel(string fileName)
        {
            separators = new List<Controls2.ColoredPanel>();

            // Characters that getLineBorders trims from both ends of a line before it places a
            // breakpoint or current-line marker. A slash counts along with tab and space.
            wordSeparators = new List<string>
            {
                "\t",
                "/",
                " "
            };
            // Shared placeholder returned by the breakpoint toggle methods whenever no breakpoint
            // is created or one is removed.
            noBreakPoint = new LineMarker();
            markers = new List<TextMarker>();

            // debug
            searchStart = -1;
            // -1 in searchStart and searchEnd means no range is captured, so GetSearchBounds
            // searches up to the whole text.
            searchEnd = -1;

            profilingMarkers = new List<TextMarker>();

            // Both start empty, so a first mouse move outside a debug session finds no difference
            // and does not touch the tooltip.
            previousHoverText = "";
            hoverText = "";

            try
            {
                guid = GuidFactory.NewGuid();

                InitializeComponent();

                if (BuilderManager.Instance != null)
                {
                    var vOptions = (BuilderManager.Instance.BuilderSettings);

                    // The builder's configured font is copied onto the editor through
                    // SetEditorFont; without a builder the editor's own font stays.
                    SetEditorFont(vOptions.Font);
                }

                // The log button is made here rather than in InitializeComponent and is docked to
                // the right; BottomPanelButton exposes it to the owner.
                logButton = new AdvancedButton();
                logButton.Size = new Size(25, 25);
                logButton.Style = AdvancedButtonStyle.Standard;
                logButton.Dock = DockStyle.Right;
                logButton.ImageAlign = ContentAlignment.MiddleCenter;
                toolBarPanel.Controls.Add(logButton);

                
                // The first three separators sit at fixed x positions between button pairs. The
                // fourth is placed from the nav bar host's right edge and anchored right so it
                // follows resizing; ThemeChanged colours all of them.
                separators.Add(new Controls2.ColoredPanel { Bounds = new Rectangle(51, 1, 2, 21) });
                toolBarPanel.Controls.Add(separators.Last());

                separators.Add(new Controls2.ColoredPanel { Bounds = new Rectangle(109, 1, 2, 21) });
                toolBarPanel.Controls.Add(separators.Last());

                separators.Add(new Controls2.ColoredPanel { Bounds = new Rectangle(167, 1, 2, 21) });
                toolBarPanel.Controls.Add(separators.Last());

                separators.Add(new Controls2.ColoredPanel { Bounds = new Rectangle(navBarHost.Right + 7, 1, 2, 21), Anchor = AnchorStyles.Top | AnchorStyles.Right });
                toolBarPanel.Controls.Add(separators.Last());


                undoButton.Style = AdvancedButtonStyle.Standard;
                redoButton.Style = AdvancedButtonStyle.Standard;

                commentButton.Style = AdvancedButtonStyle.Standard;
                uncommentButton.Style = AdvancedButtonStyle.Standard;

                findButton.Style = AdvancedButtonStyle.Standard;
                replaceButton.Style = AdvancedButtonStyle.Standard;

                navigateForwardButton.Style = AdvancedButtonStyle.Standard;
                navigateBackButton.Style = AdvancedButtonStyle.Standard;

                Array.ForEach(new AdvancedButton[] {navigateBackButton, navigateForwardButton,
                                                findButton, replaceButton,
                                                commentButton, uncommentButton,
                                                undoButton, redoButton }, x => x.ImageAlign = ContentAlignment.MiddleCenter);

                // add events
                textEditor.TextArea.Document.Changed += documentChanged;

                // The nav bar calls back with a line and a column, and the editor moves there.
                navBar.GoToEditorPoint = (line, col) =>
                {
                    textEditor.MoveToEditorPoint(line, col);
                };

                EditorTextArea.MouseDown += textAreaMouseClick;

                EditorTextArea.MouseUp += textAreaMouseClick;

                EditorTextArea.Caret.PositionChanged += caretPositionChanged;

                // Clicks in the breakpoint margin call highlightLine, which toggles a breakpoint
                // on that line. The margin gets back the new marker, or noBreakPoint when nothing
                // was added.
                textEditor.BreakPointMargin.SetMarkerFactory(new BreakPointMargin.MarkerFactory(highlightLine));

                // Shortcut keys are read on PreviewKeyDown, before the text area handles the key,
                // so handled combinations never reach the document.
                EditorTextArea.PreviewKeyDown += handleShortcutKeys;

                // Debug value tooltips are driven by every mouse move over the text area, not by a
                // hover event.
                EditorTextArea.MouseMove += textEditor_MouseHover;

                // Runner events are hooked only when both a builder and a runner exist; Detach
                // unhooks the same four events under the same condition.
                if ((BuilderManager.Instance != null) && (BuilderManager.Instance.Runner != null))
                {
                    // catch Debug runner state
                    BuilderManager.Instance.Runner.DebugStateChanged += rrm_OnDebug;

                    //catch SetCurrentLine for update the current Debug Line
                    BuilderManager.Instance.Runner.CurrentLineChanged += OnRRMSetCurrentLine;

                    // catch program finished
                    BuilderManager.Instance.Runner.ProgramFinished += rrm_OnProgramRunEnd;

                    // catch reported lines
                    BuilderManager.Instance.Runner.LineReported += rrm_OnLineReported;

                    if (BuilderManager.Instance.Runner != null)
                    {
                        // true registers checkDebugState with the runner; Detach passes false to
                        // remove it again.
                        BuilderManager.Instance.Runner.RegisterStateHandler(checkDebugState, true);
                    }
                }


                // for drag&drop support
                EditorTextArea.AllowDrop = true;
                EditorTextArea.DragEnter += new System.Windows.DragEventHandler(Editor_DragEnter);
                EditorTextArea.Drop += new System.Windows.DragEventHandler(Editor_DragDrop);

                // The file is loaded after the document, caret and mouse handlers are attached.
                FilePath = fileName;

                // Tooltips are localised last, after every button exists.
                Localize();
            }
            catch (Exception vE)
            {
                Utils.LogException(vE, "Editor::ctor");
            }
        }

        #region FILES

        /// <summary>
        /// With a module, saving is left to the module, and clearing markers to its Saved event;
        /// the changed flag is not touched on that path.
        /// </summary>
        public void SaveDocument()
        {
            if (SourceModule != null)
            {
                SourceModule.Save();
                return;
            }

            try
            {
                var vText = DocumentText;
                // Without a module, the text is written straight to filePath. IsChanged is
                // cleared only after the write succeeds. Encoding.Default is the fallback passed to
                // DetectEncoding.
                File.WriteAllText(filePath, vText, ProgModule.DetectEncoding(vText, Encoding.Default));
                SetChanged(false);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds a WinForms Keys value from the WPF key plus the held modifiers, handles a fixed
        /// set of combinations here, and passes any other value to the builder's shortcut
        /// processor.
        /// </summary>
        private void handleShortcutKeys(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Keys vKeyCode = Keys.None;

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // Alt+O still yields O.
            vKeyCode = (Keys)KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key);

            // The modifier checks go from most keys to fewest, and only the first branch that
            // matches adds flags. Ctrl+Alt therefore gives Control alone, and Alt counts only when
            // neither Ctrl nor Shift is down.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) &&
                (Keyboard.IsKeyDown(Key.Tab))
               )
                vKeyCode |= Keys.Tab | Keys.Shift | Keys.Control;
            else if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                     (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                vKeyCode |= Keys.Shift | Keys.Control;
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                vKeyCode |= Keys.Control;
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                vKeyCode |= Keys.Shift;
            else if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                vKeyCode |= Keys.Alt;

            // Opens the file manager with the file selected. The file is the module of the
            // builder's current editor, which is not necessarily this panel.
            if (vKeyCode == (Keys.Alt | Keys.O))
            {
                var vGUID = BuilderManager.Instance.CurrentEditor;

                if (vGUID != null)
                    Process.Start("explorer.exe", "/select,\"" + vGUID.Editor.SourceModule.FileName + "\"");
                
                e.Handled = true;
                return;
            }

            // Ctrl+F4 and Ctrl+Shift+W both close all documents; the flag passed differs, true for
            // the Ctrl+Shift+W combination.
            if (vKeyCode == (Keys.Control | Keys.F4))
            {
                // нужно было забиндить close all
                Charting.AppContext.Instance.CloseAllDocuments(false);
                e.Handled = true;
                return;
            }

            if (vKeyCode == (Keys.Shift | Keys.Control | Keys.W))
            {
                // нужно было забиндить close all without saving
                Charting.AppContext.Instance.CloseAllDocuments(true);
                e.Handled = true;
                return;
            }

            // Example: Ctrl+Shift+minus gives OemMinus|Shift|Control and moves one step forward in
            // the navigation history; the same key without Shift moves one step back.
            if (vKeyCode == (Keys.OemMinus | Keys.Shift | Keys.Control))
            {
                NavigationHistory.Navigate(1); // forward
                e.Handled = true;
                return;
            }

            if (vKeyCode == (Keys.OemMinus | Keys.Control))
            {
                NavigationHistory.Navigate(-1); // back
                e.Handled = true;
                return;
            }

            // Ctrl+S saves this panel's document through SaveDocument, so it goes through the
            // module when one is set.
            if (vKeyCode == (Keys.Control | Keys.S))
            {
                SaveDocument();
                e.Handled = true;
                return;
            }

            // Ctrl+Shift+F9 removes only this editor's breakpoints; the current-line marker stays.
            if ((vKeyCode == (Keys.F9 | Keys.Shift | Keys.Control)))
            {
                ClearBreakPoints();
                e.Handled = true;
                return;
            }

            // shortcut keys
            if (!e.Handled)
                if (BuilderManager.Instance != null)
                    e.Handled = BuilderManager.Instance.ProcessShortcut(vKeyCode);
        }

        /// <summary>
        /// Returns false without compiling while the app is closing, with no builder, or when the
        /// module is not a ProgModule. RefreshSource (the editor's text into the module) runs before the compile.
        /// </summary>
        internal async Task<bool> PrepareModuleAsync()
        {
            if (Charting.AppContext.Instance.IsClosing)
                return false;

            if (BuilderManager.Instance == null || SourceModule == null || !(SourceModule is ProgModule))
                return false;

            ((ProgModule)SourceModule).RefreshSource();

            // The compile result is returned as it is. Error markers are added by
            // OnModuleLoadCompleted when the module reports its status, not here.
            return await BuilderManager.Instance.CompileModuleAsync(SourceModule as ProgModule);
        }

        #endregion

        #endregion

        #region Localization

        /// <summary>
        /// Registers translated tooltips for each toolbar button, the log button included, with the
        /// shared tooltip service. The plain Tooltip strings set in InitializeComponent stay as
        /// they are.
        /// </summary>
        public void Localize()
        {
            TooltipTypes.ToolTipR.Instance().SetToolTip(undoButton, Charting.Localization2.Translate("builder.Editor.Undo"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(redoButton, Charting.Localization2.Translate("builder.Editor.Redo"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(navigateBackButton, Charting.Localization2.Translate("builder.Editor.navigateBackward"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(navigateForwardButton, Charting.Localization2.Translate("builder.Editor.navigateForward"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(findButton, Charting.Localization2.Translate("builder.Editor.Find"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(replaceButton, Charting.Localization2.Translate("builder.Editor.Replace"), false, false);

            TooltipTypes.ToolTipR.Instance().SetToolTip(commentButton, Charting.Localization2.Translate("builder.Editor.Comment"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(uncommentButton, Charting.Localization2.Translate("builder.Editor.Uncomment"), false, false);


            TooltipTypes.ToolTipR.Instance().SetToolTip(logButton, Charting.Localization2.Translate("builder.Editor.ErrorsControl"), false, false);
        }

        #endregion

        #region DEBUG
        /// <summary>
        /// The six colour properties read the current theme on every access. Markers made after a
        /// theme change use the new colours, and markers already drawn keep theirs.
        /// </summary>
        private Color markerColor
        {
            get
            {
                return AppContext2.Instance.ThemeColors.Colors.Editor_HighLightBackColor;
            }
        }

        private Color textHighlightColor
        {
            get
            {
                return AppContext2.Instance.ThemeColors.Colors.Editor_HighLightForeColor;
            }
        }

        private Color stopLineMarkerColor
        {
            get
            {
                return AppContext2.Instance.ThemeColors.Colors.Editor_StoplineBackColor;
            }
        }

        private Color stopLineColor
        {
            get
            {
                return AppContext2.Instance.ThemeColors.Colors.Editor_StoplineForeColor;
            }
        }

        private Color breakPointColor
        {
            get
            {
                return AppContext2.Instance.ThemeColors.Colors.Editor_BreakpointBackColor;
            }
        }

        private Color textBreakPointHighlightColor
        {
            get
            {
                return AppContext2.Instance.ThemeColors.Colors.Editor_BreakpointForeColor;
            }
        }

        /// <summary>
        /// Returns a Point used as a pair: X is the document offset of the first character on the
        /// line that is not a separator, and Y is the length up to the last such character.
        /// Example: a line at offset 100 holding four spaces, "x = 1;" and two spaces gives X 104
        /// and Y 6. A line number outside 1 to Count, or any exception, gives (0, 0).
        /// </summary>
        Point getLineBorders(int line)
        {
            try
            {
                // The document's lines are copied into a list so that a one-based line number can
                // index it directly.
                var vLines = new List<DocumentLine>(textEditor.Document.Lines);

                if (line >= 1 && line <= vLines.Count)
                {
                    var vDocumentLine = vLines[line - 1];

                    var vHighlighter = EditorTextArea.GetService(typeof(IHighlighter)) as IHighlighter;

                    int vOffset = vDocumentLine.Offset;
                    int vDif = 0;
                    int vStart = 0;

                    while (wordSeparators.Contains(textEditor.Document.GetText(vOffset + vDif, 1)))
                        vDif++;
                    // A leading run of separators that reaches the line's length leaves vStart at
                    // 0, so such a line is not shifted.
                    if (vDif < vDocumentLine.Length)
                        vStart = vDif;

                    int vEnd = 0;
                    vDif = 0;
                    // The backward scan starts at the line's last character, which excludes the
                    // line delimiter.
                    vOffset = vDocumentLine.Offset + vDocumentLine.Length - 1;
                    while (wordSeparators.Contains(textEditor.Document.GetText(vOffset - vDif, 1)))
                        vDif++;

                    if (vDif < vDocumentLine.Length)
                        vEnd = vDif;


                    // Example, continued: 100 + 4 = 104 for the start, and 12 - 4 - 2 = 6 for the
                    // length.
                    int vOffsetStart = vDocumentLine.Offset + vStart;
                    int vLength = vDocumentLine.Length - vStart - vEnd;

                    return new Point(vOffsetStart, vLength);
                }
            }
            catch (Exception) { }

            return new Point(0, 0);
        }

        /// <summary>
        /// The editor's line marker list, which holds breakpoints and the current execution-line
        /// marker together; callers tell them apart by checking for BreakPointView.
        /// </summary>
        public IList<IMarker> BreakPoints
        {
            get
            {
                return textEditor.LineMarkers;
            }
        }

        /// <summary>
        /// Returns the first BreakPointView on the given one-based line whose segment is not
        /// deleted, or null when there is none or reading the list throws.
        /// </summary>
        BreakPointView getBreakPoint(int line)
        {
            try
            {
                for (int i = 0; i < BreakPoints.Count; i++)
                {
                    var vObj = BreakPoints[i] as BreakPointView;
                    if (vObj != null)
                    {
                        if ((vObj == null || vObj.Segment == null || !vObj.Segment.IsDeleted))
                        {
                            if (vObj.LineNumber == line)
                                return vObj;
                        }
                    }
                }

                return null;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Toggles: a live breakpoint already on the line is removed and noBreakPoint is returned;
        /// otherwise a new breakpoint covers the offset and length given by getLineBorders.
        /// </summary>
        IMarker createBreakPoint(int offset, int length, int line)
        {
            var vLine = getBreakPoint(line);

            string vTxt = GetLineTextAt(offset).Trim();

            if (vLine != null)
            {
                // delete
                removeBreakpoint(vLine);
                return noBreakPoint;
            }
            else
            {
                #region BUG-FIX

                // The line text is trimmed first, so lines that start with a case label, a default
                // label, a line comment or a preprocessor sign get no breakpoint, however far they
                // are indented.
                if (vTxt.StartsWith("case") || vTxt.StartsWith("default") || vTxt.StartsWith(@"//") || vTxt.StartsWith("#"))
                {
                    return noBreakPoint;
                }
                #endregion


                // create
                BreakPointView vBP = new BreakPointView();

                vBP.Document = textEditor.Document;
                // The location comes from the trimmed start offset, so the marker sits on the
                // line's first code character.
                vBP.Location = textEditor.Document.GetLocation(offset);

                textEditor.LineMarkers.Add(vBP);

                // The visual element takes the stop-line colours here; the current-line marker in
                // HighlightCurrentLine uses the breakpoint colours instead.
                var vXer = vBP.createVisualElement(textEditor.TextMarkerService, offset, length);

                vXer.MarkerColor = AdapterUtils.convertHTMLToColor(stopLineMarkerColor);

                vXer.ForegroundColor = AdapterUtils.convertHTMLToColor(stopLineColor);
                vXer.BackgroundColor = AdapterUtils.convertHTMLToColor(stopLineMarkerColor);

                // A new breakpoint starts disabled when the main form reports breakpoints as
                // turned off, which matches what EnableBreakPoints(false) does to the existing
                // ones.
                var vPoll = BuilderManager.Instance.GetMainForm();
                if (vPoll != null && !vPoll.AreBreakPointsEnabled())
                    vBP.setState(BreakPointState.DISABLED);

                return vBP;
            }
        }


        /// <summary>
        /// Entry point for the margin factory and for ToggleBreakPointAtCaret. The line number is
        /// one-based, as getLineBorders expects.
        /// </summary>
        internal IMarker ToggleBreakPointAtLine(int line)
        {
            var vPoint = getLineBorders(line);
            // (0, 0) from getLineBorders or a zero length gives noBreakPoint without touching the
            // marker list.
            if (vPoint.X >= 0 && vPoint.Y > 0)
                return createBreakPoint(vPoint.X, vPoint.Y, line);

            return noBreakPoint;
        }

        internal IMarker ToggleBreakPointAtCaret()
        {
            if (textEditor != null)
                return ToggleBreakPointAtLine(getLine());

            return noBreakPoint;
        }

        /// <summary>
        /// Uses the earlier end of a selection that contains the caret, otherwise the caret's own
        /// line. GetSelectionRange reports -1 for both ends when there is no such selection.
        /// </summary>
        int getLine()
        {
            int vLine = 0;

            int vSelStart, vSelStop;
            GetSelectionRange(out vSelStart, out vSelStop);

            if (vSelStart != -1 && vSelStop != -1)
            {
                var vOffset = vSelStart < vSelStop ? vSelStart : vSelStop;
                vLine = EditorTextArea.Document.GetLocation(vOffset).Line;
            }
            else
                vLine = EditorTextArea.Caret.Line;

            return vLine;
        }

        /// <summary>
        /// The menu label depends on whether the line from getLine already has a live breakpoint.
        /// Without an editor the label is empty.
        /// </summary>
        internal string GetBreakPointMenuText()
        {
            string vText = "";

            if (textEditor != null)
            {
                vText = getBreakPoint(getLine()) != null ? Charting.Localization2.Translate("builder.mainform.menu.RemoveBreakpoint") : Charting.Localization2.Translate("builder.mainform.menu.AddBreakpoint");
            }

            return vText;
        }

        /// <summary>
        /// Destroys each BreakPointView and removes it from the shared list, keeps every other
        /// marker and then redraws once.
        /// </summary>
        internal void ClearBreakPoints()
        {
            if (textEditor != null)
            {
                var vCount = BreakPoints.Count;
                int vI = 0;
                for (int i = 0; i < vCount; i++)
                {
                    // vI moves on only past markers that stay, because Remove shifts the next
                    // marker into the same index. Example: for [breakpoint, line marker,
                    // breakpoint], index 0 is removed, then the line marker now at 0 is skipped,
                    // then the breakpoint now at 1 is removed.
                    var vObj = BreakPoints[vI] as BreakPointView;

                    if (vObj != null)
                    {
                        // это break point
                        vObj.destroy();
                        BreakPoints.Remove(vObj);
                    }
                    else
                        vI++;
                }

                textEditor.TextArea.TextView.Redraw();
            }
        }


        /// <summary>
        /// Destroys the breakpoint's visual element, drops it from the list and redraws;
        /// createBreakPoint calls this for the remove half of the toggle.
        /// </summary>
        void removeBreakpoint(BreakPointView breakPoint)
        {
            breakPoint.destroy();
            BreakPoints.Remove(breakPoint);

            textEditor.TextArea.TextView.Redraw();
        }

        private void HighlightCurrentLine(int line)
        {
            // Invoke is used rather than BeginInvoke, so the marker exists once the call returns,
            // whatever thread made it.
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.Invoke(new Action<int>(HighlightCurrentLine), line);
                return;
            }

            Point vPoint = getLineBorders(line);

            // The new marker replaces the reference in currentBreakPoint, and only the marker that
            // field points to is removed by ClearCurrentLine; OnRRMSetCurrentLine therefore clears
            // before it highlights.
            currentBreakPoint = new EditorMarkers.LineMarker();
            currentBreakPoint.Document = textEditor.Document;
            currentBreakPoint.Location = textEditor.Document.GetLocation(vPoint.X);

            BreakPoints.Add(currentBreakPoint);

            var vMarker = currentBreakPoint.createVisualElement(textEditor.TextMarkerService, vPoint.X, vPoint.Y);
            vMarker.MarkerColor = AdapterUtils.convertHTMLToColor(breakPointColor);
            vMarker.ForegroundColor = AdapterUtils.convertHTMLToColor(textBreakPointHighlightColor);
            vMarker.BackgroundColor = AdapterUtils.convertHTMLToColor(breakPointColor);

            // unfold the section that holds the current line
            var vFoldings = textEditor.FoldingManager.GetFoldingsContaining(vPoint.X);
            // Only the last folding returned for the current line offset is unfolded.
            if (vFoldings != null && vFoldings.Count != 0)
                vFoldings[vFoldings.Count - 1].IsFolded = false;

            // Puts the caret at the line's first code character and scrolls it into view; through
            // caretPositionChanged this also records a navigation point.
            SelectRange(vPoint.X);

            textEditor.TextArea.TextView.Redraw();
        }

        /// <summary>
        /// Off the UI thread the clear is queued with BeginInvoke, and the method returns before it
        /// runs.
        /// </summary>
        internal void ClearCurrentLine()
        {
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.BeginInvoke(new RefreshHandler(ClearCurrentLine));
                return;
            }

            if (currentBreakPoint != null)
            {
                currentBreakPoint.destroy();
                BreakPoints.Remove(currentBreakPoint);

                textEditor.TextArea.TextView.Redraw();
            }
        }

        /// <summary>
        /// Sets each BreakPointView to enabled or disabled, leaves other markers alone, and
        /// redraws; any exception is swallowed.
        /// </summary>
        internal void EnableBreakPoints(bool enable)
        {
            try
            {
                foreach (IMarker vObj in BreakPoints)
                {
                    if (vObj is BreakPointView)
                        ((BreakPointView)vObj).setState(enable ? BreakPointState.ENABLED : BreakPointState.DISABLED);
                }

                textEditor.TextArea.TextView.Redraw();

            }
            catch
            {
            }
        }

        /// <summary>
        /// Factory callback handed to the breakpoint margin in the constructor; it simply toggles
        /// the clicked line.
        /// </summary>
        private IMarker highlightLine(int line)
        {
            return this.ToggleBreakPointAtLine(line);
        }

        /// <summary>
        /// catch Debug state. Async
        /// </summary>
        void rrm_OnDebug(object sender, EventArgs e)
        {
            // A debug state change clears the compile and report markers, but not breakpoints, the
            // current-line marker or profiling markers.
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.BeginInvoke(new EventHandler(rrm_OnDebug), sender, e);
                return;
            }

            ClearMarkers();
        }

        /// <summary>
        /// Runner state callback registered in the constructor; once the runner's app state is no
        /// longer active, the execution-line highlight is removed.
        /// </summary>
        void checkDebugState()
        {
            if (!BuilderManager.Instance.Runner.AppState.IsActive)
            {
                ClearCurrentLine();
            }
        }
        #endregion


        #region EXCEPTIONS AND ERRORS
        #region OnParsingEnd


        /// <summary>
        /// Shows one compile result on the UI thread. An acceptable result may still carry warnings
        /// and errors, and each one with a position becomes a squiggly marker.
        /// </summary>
        private void OnModuleLoadCompleted(ProgModule sender, ParseResultEventArgs cea)
        {
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.BeginInvoke(new ProgLoadCompletedHandler(OnModuleLoadCompleted), sender, cea);
                return;
            }

            if (cea.IsAcceptable)
            {
                // success - точно коретно спарсили

                List<ParseError> vErrs = cea.errors;
                for (int i = 0; i < vErrs.Count; i++)
                {
                    var vErr = vErrs[i];
                    // Warnings are green and errors red. An entry whose line or column is 0 or
                    // below gets no marker.
                    System.Windows.Media.Color vColor = vErr.IsWarning ? System.Windows.Media.Colors.Green : System.Windows.Media.Colors.Red;

                    if (vErr.Line > 0 && vErr.Column > 0)
                        AddErrorMarker(vErr.Line, vErr.Column,
                            vColor,
                            vErr.Message);
                }
            }
            else if (!cea.IsCancelled())
            {
                // A failed result that was not cancelled gets one red marker over its character
                // range, with the combined error message as the tooltip; a cancelled result adds
                // nothing.
                string vText = ErrorsControl.BuildErrorMessage(cea);

                AddMarker(cea.startChar, cea.charsCount,
                                                System.Windows.Media.Colors.Red,
                                                vText);
            }
        }
        #endregion

        #endregion

        #region POINTERS
        /// <summary>
        /// After the module is saved, the compile and report markers are cleared; they can come
        /// back with the module's next status event.
        /// </summary>
        private void OnModuleSaved(object sender, EventArgs e)
        {
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.BeginInvoke(new EventHandler(OnModuleSaved), sender, e);
                return;
            }

            ClearMarkers();
        }

        /// <summary>
        /// When the program finishes, only the execution-line highlight is removed; report markers
        /// stay until the next save or debug state change.
        /// </summary>
        private void rrm_OnProgramRunEnd(object sender, EventArgs e)
        {
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.BeginInvoke(new EventHandler(rrm_OnProgramRunEnd), sender, e);
                return;
            }

            ClearCurrentLine();
        }

        /// <summary>
        /// Reacts only to a valid location in this editor's module. It brings the owning panel
        /// forward, then moves the highlight.
        /// </summary>
        private void OnRRMSetCurrentLine(ScriptRunner sender, ModuleLocation args)
        {
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.BeginInvoke(new ModuleLocationHandler(OnRRMSetCurrentLine), sender, args);
                return;
            }

            // если модуль нашли - positonно двигать кареткой
            if (currentModule != null && args.IsValid)
            {
                if (currentModule == args.Module)
                {
                    parentPanel.ActivatePanel();

                    // The old highlight is removed first. The runner's line is then raised by one
                    // to match the editor's one-based line numbers.
                    ClearCurrentLine();

                    //highlight the current executes Line
                    HighlightCurrentLine(args.Line + 1);
                }
            }
        }

        #endregion

        #region COMPILATION AND ERRORS



        /// <summary>
        /// Uses Invoke rather than BeginInvoke, so a report is marked before the runner's call
        /// returns. The file name may match either the module's executable name or its source name,
        /// ignoring case.
        /// </summary>
        private void rrm_OnLineReported(ScriptRunner sender, LineEventArgs eea)
        {
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.Invoke(new LineEventHandler(rrm_OnLineReported), sender, eea);
                return;
            }

            if (currentModule != null && eea.IsValid)
            {
                if (string.Compare(eea.FileName, currentModule.ExeFileName, true) == 0 || string.Compare(eea.FileName, currentModule.FileName, true) == 0)
                {
                    AddLineMarker(eea.Line + 1, Color.Lime, eea.Message);
                    GoToLine(eea.Line + 1, 1);
                }
            }
        }

        #endregion

        #region FOLDING

        /// <summary>
        /// Exposes the editor control itself to the rest of the builder.
        /// </summary>
        internal ICodeEditor Editor
        {
            get
            {
                return textEditor;
            }
        }

        /// <summary>
        /// Switching folding on starts a background pass unless one is already running. Switching
        /// it off starts nothing, and ApplyFoldings then skips its update.
        /// </summary>
        internal bool FoldingEnabled
        {
            get
            {
                return foldingEnabled;
            }
            set
            {
                if (foldingEnabled != value)
                {
                    foldingEnabled = value;

                    try
                    {
                        if (foldingEnabled && !isFoldingParsing)
                            StartFoldingParse();
                    }
                    catch (Exception vE)
                    {
                        Utils.LogException(vE);
                    }
                }
            }
        }

        /// <summary>
        /// True only when the module's syntax supports folding and, with a builder present,
        /// UseFolding is on; it is the same pair of checks that SourceModule uses.
        /// </summary>
        internal bool CanEdit
        {
            get
            {
                bool vResult = isDebuggable;

                if (BuilderManager.Instance != null)
                    vResult &= BuilderManager.Instance.BuilderSettings.UseFolding;

                return vResult;
            }
        }

        public event EventHandler ParsingEnded
        {
            add
            {
                OnParsingEnd += value;
            }
            remove
            {
                OnParsingEnd -= value;
            }
        }

        /// <summary>
        /// Handlers are called with a null sender and null arguments.
        /// </summary>
        protected void RaiseParsingEnded()
        {
            if (OnParsingEnd != null)
                OnParsingEnd(null, null);
        }

        /// <summary>
        /// foldingDirty is cleared before the pass starts, so edits made during the pass set it
        /// again and AdvanceParseCounter starts another.
        /// </summary>
        private void StartFoldingParse()
        {
            foldingDirty = false;
            isFoldingParsing = true;

            Utils.RunInBackground(new Charting.WorkItem(new System.Threading.WaitCallback(FoldingParseWorker), textEditor.Text));
        }

        private void FoldingParseWorker(object data)
        {
            // When called off the UI thread, the worker queues itself on the editor's dispatcher
            // and returns, so the rest always runs on the UI thread.
            if (!textEditor.Dispatcher.CheckAccess())
            {
                textEditor.Dispatcher.BeginInvoke(new Action<object>(FoldingParseWorker), data);
                return;
            }

            ICSharpCode.NRefactory.Editor.IDocument vDocument = textEditor.Document;

            try
            {
                object vParseInfo = null;

                if (textEditor != null)
                {
                    if (!textEditor.Dispatcher.CheckAccess())
                        textEditor.Dispatcher.BeginInvoke(new FoldingParseCallback(ApplyFoldings), vDocument, currentModule.FileName, vParseInfo);
                    else
                        ApplyFoldings(vDocument, currentModule.FileName, vParseInfo);
                }
            }
            catch (Exception vE)
            {
                Utils.LogError("error during folding parse: " + vE.Message);
                // A failed pass marks folding dirty again, so the next AdvanceParseCounter check
                // retries it; the finally block still allows a new pass.
                foldingDirty = true;
            }
            finally
            {
                isFoldingParsing = false;
            }
        }

        /// <summary>
        /// Rebuilds folding through the editor only if folding is still enabled when this runs,
        /// since it may have been turned off after the pass was queued.
        /// </summary>
        private void ApplyFoldings(ICSharpCode.NRefactory.Editor.IDocument document, string name, object parseInfo)
        {
            if (FoldingEnabled)
                textEditor.UpdateFoldings();
        }

        private delegate void FoldingParseCallback(ICSharpCode.NRefactory.Editor.IDocument document, string name, object parseInfo);

        #endregion


        #region DRAG & DROP 

        /// <summary>
        /// Dropped file paths are handed to the builder to open in the app's tab strip. A drop that
        /// holds no file list is ignored, and errors are logged.
        /// </summary>
        private void Editor_DragDrop(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                var paths = (string[])e.Data.GetData(DataFormats.FileDrop);

                if (paths != null)
                {
                    BuilderManager.OpenFiles(paths, Charting.AppContext.Instance.TabStrip, BuilderManager.CheckType.None);
                }
            }
            catch (Exception vE)
            {
                Utils.LogException(vE);
            }
        }


        /// <summary>
        /// A module tree item is always accepted as a copy. A file drop is accepted when at least
        /// one of its files has a supported extension, and anything else shows no drop.
        /// </summary>
        private void Editor_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(App.Panels.ModuleTreeView)))
            {
                e.Effects = System.Windows.DragDropEffects.Copy;
            }
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;

                if ((e.Data.GetDataPresent(DataFormats.FileDrop)))
                {
                    var vExtCollect = Charting.AppContext.SupportedExtensions;

                    var files = (string[])e.Data.GetData(DataFormats.FileDrop);

                    foreach (var vFile in files)
                    {
                        // The extension is lowered before the lookup, so "Main.TXT" is checked as
                        // ".txt".
                        string vExt = Path.GetExtension(vFile).ToLower();
                        if (vExtCollect.Contains(vExt))
                        {
                            e.Effects = System.Windows.DragDropEffects.Copy;
                            break;
                        }
                    }
                }
            }
        }

        #endregion


        #region Edit events
        /// <summary>
        /// Calls the code actions' ToggleComment with true, then returns focus to the text area;
        /// the comment button uses this.
        /// </summary>
        internal void ShowSearchPanel()
        {
            textEditor.CodeActions.ToggleComment(textEditor, true);
            EditorTextArea.Focus();
        }

        /// <summary>
        /// The same call with false; the uncomment button uses this.
        /// </summary>
        internal void HideSearchPanel()
        {
            textEditor.CodeActions.ToggleComment(textEditor, false);
            EditorTextArea.Focus();
        }

        internal void NoOpAction()
        {
        }

        /// <summary>
        /// Inserts at the caret. The replaced length is 0, so any selection stays and nothing is
        /// overwritten.
        /// </summary>
        internal void InsertText(string text)
        {
            int caret = textEditor.TextArea.Caret.Offset;
            textEditor.Document.Replace(caret, 0, text);
        }

        internal void PasteText()
        {
            textEditor.Paste();
        }

        internal void UndoEdit()
        {
            textEditor.Document.UndoStack.Undo();
        }

        internal void RedoEdit()
        {
            textEditor.Document.UndoStack.Redo();
        }

        internal void SelectAllText()
        {
            textEditor.SelectAll();
        }

        /// <summary>
        /// Replaces the selection with an empty string, which deletes the selected text; with no
        /// selection nothing is removed.
        /// </summary>
        internal void DeleteText()
        {
            textEditor.TextArea.ReplaceSelection(string.Empty);
        }


        internal void CutText()
        {
            textEditor.Cut();
        }

        internal void CopyText()
        {
            textEditor.Copy();
        }

        /// <summary>
        /// Formats the whole document through the code actions, which are cast to ICodeFormatter.
        /// </summary>
        internal void ShowCodeActions()
        {
            ((ICodeFormatter)textEditor.CodeActions).FormatDocument(textEditor);
        }

        /// <summary>
        /// Builds a flow document from the editor and prints it, naming the job after the file name
        /// without its extension. Cancelling the dialog or any error prints nothing.
        /// </summary>
        internal void PrintDocument()
        {
            try
            {
                var vDoc = textEditor.CreateFlowDocument();
                System.Windows.Controls.PrintDialog vPrintDialog = new System.Windows.Controls.PrintDialog();
                if ((bool)vPrintDialog.ShowDialog().GetValueOrDefault())
                {
                    vDoc.PageHeight = vPrintDialog.PrintableAreaHeight;
                    vDoc.PageWidth = vPrintDialog.PrintableAreaWidth;
                    vDoc.PagePadding = new System.Windows.Thickness(25);
                    vDoc.ColumnGap = 0;
                    // One column fills the printable width minus both paddings. Example: a
                    // printable width of 816 gives 816 - 25 - 25 = 766.
                    vDoc.ColumnWidth = (vDoc.PageWidth - vDoc.ColumnGap
                                        - vDoc.PagePadding.Left - vDoc.PagePadding.Right);
                    System.Windows.Documents.IDocumentPaginatorSource idpSource = vDoc;
                    vPrintDialog.PrintDocument(
                            idpSource.DocumentPaginator, System.IO.Path.GetFileNameWithoutExtension(textEditor.FileName));
                }
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        #region SEARCH
        /// <summary>
        /// Line and column are turned into an offset by the document; a negative value for either
        /// does nothing.
        /// </summary>
        internal void GoToLine(int line, int charPos)
        {
            if (line >= 0 && charPos >= 0)
            {
                SelectRange(EditorTextArea.Document.GetOffset(line, charPos));
            }
        }

        /// <summary>
        /// An endOffset of -1 only moves the caret. Moving the caret raises caretPositionChanged,
        /// which resets the search offsets and records a navigation point.
        /// </summary>
        internal void SelectRange(int startOffset, int endOffset = -1)
        {
            EditorTextArea.Caret.Offset = startOffset;

            if (endOffset != -1)
                EditorTextArea.Selection = Selection.Create(EditorTextArea, startOffset, endOffset);

            EditorTextArea.Caret.BringCaretToView();
            EditorTextArea.Caret.Show();

            textEditor.Focus();
        }

        #endregion


        #region PANELS
        /// <summary>
        /// Checks for dirty folding only when foldingTick is 0. The tick counts 0, 1, 2, 3 and then
        /// wraps, so starting from 0 the check runs on the first call, the fifth, the ninth and so
        /// on.
        /// </summary>
        public void AdvanceParseCounter()
        {
            if (this.foldingTick == 0)
            {
                if (foldingDirty && isFoldingParsing == false)
                {
                    StartFoldingParse();
                }
            }

            // foldingCount goes back to 0 once it passes 1, so after its increment it alternates
            // between 1 and 2.
            if (this.foldingCount > 1)
                this.foldingCount = 0;

            this.foldingTick++;
            this.foldingCount++;

            if (foldingTick > 3)
                foldingTick = 0;
        }

        /// <summary>
        /// Shows the overlay control if one has been set; otherwise nothing happens.
        /// </summary>
        public void ShowOutline()
        {
            if (overlayControl != null)
            {
                overlayControl.Visible = true;
            }
        }

        /// <summary>
        /// Passes the Tag text of the ToolStripItem that raised the event to the ExternalCommand
        /// handlers. A null sender or a null Tag is ignored.
        /// </summary>
        void externalCommandHandle(object sender, EventArgs e)
        {
            if (sender != null &&
                ((ToolStripItem)sender).Tag != null)
            {
                if (OnExternalCommand != null)
                    OnExternalCommand(((ToolStripItem)sender).Tag.ToString());
            }
        }

        public event CommandHandler ExternalCommand
        {
            add
            {
                OnExternalCommand += value;
            }
            remove
            {
                OnExternalCommand -= value;
            }
        }

        #endregion

        #region UTILITY

        /// <summary>
        /// Unhooks the module and runner handlers added by SourceModule and the constructor and
        /// clears the module's TextSource. It then disposes the panel, so the panel can't be used
        /// afterwards.
        /// </summary>
        internal void Detach()
        {
            if (currentModule != null && currentModule is ProgModule)
            {
                var vPP = currentModule as ProgModule;
                vPP.Saved -= OnModuleSaved;
                vPP.ModuleStatusChanged -= OnModuleLoadCompleted;

                vPP.TextSource = null;
            }

            // отписываемся от события
            if ((BuilderManager.Instance != null) && (BuilderManager.Instance.Runner != null))
            {

                // catch Debug runner state
                BuilderManager.Instance.Runner.DebugStateChanged -= rrm_OnDebug;

                //catch SetCurrentLine for update the current Debug Line
                BuilderManager.Instance.Runner.CurrentLineChanged -= OnRRMSetCurrentLine;

                // catch program finished
                BuilderManager.Instance.Runner.ProgramFinished -= rrm_OnProgramRunEnd;

                // catch reported lines
                BuilderManager.Instance.Runner.LineReported -= rrm_OnLineReported;

                // catch filter
                BuilderManager.Instance.Runner.RegisterStateHandler(checkDebugState, false);
            }

            base.Dispose();
        }
        #endregion PANELS

        #region Wrap TextEditor's properties for work with content

        //
        // Summary:
        //     Gets if Undo operation is possible.
        internal bool CanUndo
        {
            get
            {
                return textEditor.CanUndo;
            }
        }

        //
        // Summary:
        //     Gets if Redo operation is possible.
        internal bool CanRedo
        {
            get
            {
                return textEditor.CanRedo;
            }
        }

        /// <summary>
        /// Both navigation properties ask the shared navigation history; caretPositionChanged
        /// compares them with the buttons to update their Enabled state.
        /// </summary>
        internal bool CanNavigateBack
        {
            get
            {
                return NavigationHistory.CanGoBack();
            }
        }

        internal bool CanNavigateForward
        {
            get
            {
                return NavigationHistory.CanGoForward();
            }
        }

        /// <summary>
        /// True when the clipboard holds data that can be read as a string.
        /// </summary>
        internal bool CanPaste
        {
            get
            {
                return Clipboard.GetDataObject().GetDataPresent(typeof(String));
            }
        }



        internal bool SelectionExists
        {
            get
            {
                return !EditorTextArea.Selection.IsEmpty;
            }
        }

        /// <summary>
        /// Shortcut to the editor's text area, which holds the caret, the selection and the mouse
        /// and key events used throughout.
        /// </summary>
        private TextArea EditorTextArea
        {
            get
            {
                return textEditor.TextArea;
            }
        }

        public string DocumentText
        {
            // Shortened version of Text property

            get
            {
                return textEditor.Text;
            }

            set
            {
                // isTextSetting is false while the text is replaced, so documentChanged only
                // raises the change event and, unless isLoading is set, leaves IsChanged alone. It
                // is true afterwards, so later edits mark the document changed; before the first
                // set it is false.
                isTextSetting = false;

                textEditor.Text = value;

                isTextSetting = true;
            }
        }

        /// <summary>
        /// Replaces all the text and then restores the caret's old line and column numbers, not its
        /// offset, so the caret stays on the same row and column even when lines above change
        /// length. Errors are logged.
        /// </summary>
        public void ReplaceTextKeepingCaret(string newText)
        {
            try
            {
                var vTextView = EditorTextArea.TextView;

                if (vTextView.VisualLines.Count > 0)
                {
                    int vCurrentLine = vTextView.VisualLines[0].FirstDocumentLine.LineNumber;
                }

                int vRow = textEditor.TextArea.Caret.Line;
                int vCol = textEditor.TextArea.Caret.Column;

                this.DocumentText = newText;

                textEditor.TextArea.Caret.Line = vRow;
                textEditor.TextArea.Caret.Column = vCol;
            }
            catch (System.Exception e)
            {
                Utils.LogException(e);
            }
        }
        #endregion

        #region Marker manip

        /// <summary>
        /// Each marker goes into markers, so that ClearMarkers removes exactly these and nothing
        /// else.
        /// </summary>
        private void AddMarker(int offset, int length, System.Windows.Media.Color color, string toolTip)
        {
            TextMarker marker;
            marker = textEditor.TextMarkerService.Create(offset, length);
            marker.MarkerColor = color;

            marker.ToolTip = toolTip;

            marker.MarkerTypes = TextMarkerTypes.SquigglyUnderline | TextMarkerTypes.ScrollBarRightTriangle;

            markers.Add(marker);
        }

        /// <summary>
        /// Marks from the error position to the next word border or symbol. Example: an error at
        /// offset 200 on "count;" ends at 205, giving a length of 5.
        /// </summary>
        private void AddErrorMarker(int line, int column, System.Windows.Media.Color color, string toolTip)
        {
            var vOffset = textEditor.Document.GetOffset(line, column);
            var vEnd = TextUtilities.GetNextCaretPosition(textEditor.Document, vOffset, System.Windows.Documents.LogicalDirection.Forward, CaretPositioningMode.WordBorderOrSymbol);
            // A negative result from GetNextCaretPosition means no further position exists, so the
            // marker runs to the end of the text.
            if (vEnd < 0) vEnd = textEditor.Document.TextLength;
            var vLength = vEnd - vOffset;
            if (vLength < 1) vLength = Math.Min(1, textEditor.Document.TextLength - vOffset); // for zero-length error display
            AddMarker(vOffset, vLength, color, toolTip);
        }

        /// <summary>
        /// Marks a whole one-based line, delimiter excluded, with the colour used as both marker
        /// and background.
        /// </summary>
        private void AddLineMarker(int lineNumber, Color color, string toolTip)
        {
            // lineNumber must not exceed Lines.Count; otherwise nothing is marked.
            if (lineNumber <= textEditor.Document.Lines.Count)
            {
                var l = textEditor.Document.GetLineByNumber(lineNumber);

                var vMarker = textEditor.TextMarkerService.Create(l.Offset, l.Length);
                vMarker.MarkerColor = AdapterUtils.convertHTMLToColor(color);
                vMarker.BackgroundColor = AdapterUtils.convertHTMLToColor(color);
                vMarker.ToolTip = toolTip;

                markers.Add(vMarker);
            }
        }

        /// <summary>
        /// Removes only the markers made by AddMarker and AddLineMarker; breakpoints, the
        /// current-line marker and profiling markers stay.
        /// </summary>
        public void ClearMarkers()
        {
            textEditor.TextMarkerService.RemoveAll(x => markers.Contains(x));
            markers.Clear();
        }

        #endregion

        #region Content Changed Event
        private void raiseOnChangeEvent()
        {
            if (OnChangeEvent != null)
                OnChangeEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the change event only when the flag actually flips, so repeated calls with the
        /// same value are silent.
        /// </summary>
        public void SetChanged(bool changed)
        {
            if (isChanged != changed)
            {
                isChanged = changed;

                raiseOnChangeEvent();
            }
        }

        // Event which can be used to subscribe to content change
        internal event EventHandler DocumentChanged
        {
            add
            {
                OnChangeEvent += value;
            }
            remove
            {
                OnChangeEvent -= value;
            }
        }

        #endregion

        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
        }

        /// <summary>
        /// Reading the text through this method marks the document unchanged and notifies listeners
        /// if it had been changed.
        /// </summary>
        public string GetText()
        {
            // Reset IsChanged flag
            SetChanged(false);

            return DocumentText;
        }

        #region CHECKS / ADDINGS

        /// <summary>
        /// Takes a one-based line number, as getBreakPoint does.
        /// </summary>
        public bool IsBreakPointed(int line)
        {
            return getBreakPoint(line) != null;
        }

        /// <summary>
        /// Checks a zero-based index: for a 10-line document it accepts 0 to 9.
        /// </summary>
        public bool ContainsLine(int line)
        {
            return line >= 0 && line < textEditor.Document.Lines.Count;
        }

        #endregion

        #region SEARCH
        /// <summary>
        /// Starts a new search at the caret with no captured range.
        /// </summary>
        public void SaveSearchStart()
        {
            searchOffset = textEditor.TextArea.Caret.Offset;

            searchStart = -1;
            searchEnd = -1;
        }

        /// <summary>
        /// For a selection-only search the offset moves to the range end when searching up and to
        /// the range start when searching down, and the range is kept. Otherwise the range is
        /// dropped and the offset goes to the end or the start of the whole text.
        /// </summary>
        public void ResetSearchStart(FindOptions options)
        {
            if (options.FindPlace == FindPlace.SelectionOnly)
            {
                if (options.SearchUp)
                    searchOffset = searchEnd;
                else
                    searchOffset = searchStart;
            }
            else
            {
                if (options.SearchUp)
                    searchOffset = DocumentText.Length;
                else
                    searchOffset = 0;

                searchStart = -1;
                searchEnd = -1;
            }           
        }

        /// <summary>
        /// Highlights at most the ten statements with the highest total time, ties broken by hit
        /// count. An empty or null map, or a total time of 0, leaves the existing markers as they
        /// are.
        /// </summary>
        public void ShowProfilingHotspots(Dictionary<int, ProfilingStatement> ListProfilingStatement, long totalTime)
        {
            if (ListProfilingStatement == null || ListProfilingStatement.Count == 0 || totalTime == 0)
            {
                return;
            }

            ClearProfilingMarkers();

            int vMaxRGBColor = 204;

            List<ProfilingStatement> vListSortedProfilingStatement = new List<ProfilingStatement>(ListProfilingStatement.Values);
            vListSortedProfilingStatement.Sort(new ProfilingStatementComparer());

            int vMaxToDisplay = vListSortedProfilingStatement.Count < 10 ? vListSortedProfilingStatement.Count : 10;
            for (int i = 0; i < vMaxToDisplay; i++)
            {
                ProfilingStatement vProfilingStatement = vListSortedProfilingStatement[i];

                // The larger a statement's share of the total time, the deeper the red. Example:
                // half the total gives 204 - 102 = 102, so the colour is (255, 102, 102); a share
                // that rounds to nothing gives 204 and is skipped.
                int vProfilingPercent = vMaxRGBColor - (int)(vProfilingStatement.TotalTime / (double)totalTime * vMaxRGBColor);
                if (vProfilingPercent < vMaxRGBColor)
                {
                    Color vColor = Color.FromArgb(255, vProfilingPercent, vProfilingPercent);
                    int vIndex = EditorTextArea.Document.GetLineByNumber(vProfilingStatement.Line).Offset + vProfilingStatement.StartColumn;

                    // Columns are one-based and EndColumn is inclusive. Example: columns 5 to 9 on
                    // a line at offset 100 mark offset 104 with a length of 5.
                    TextMarker docLine = textEditor.TextMarkerService.Create(vIndex - 1, vProfilingStatement.EndColumn - vProfilingStatement.StartColumn + 1);
                    docLine.MarkerTypes = TextMarkerTypes.None;
                    docLine.MarkerColor = AdapterUtils.convertHTMLToColor(vColor);
                    docLine.BackgroundColor = AdapterUtils.convertHTMLToColor(vColor);

                    docLine.ForegroundColor = AdapterUtils.convertHTMLToColor(textHighlightColor);

                    profilingMarkers.Add(docLine);
                }
            }

            textEditor.TextArea.TextView.Redraw();
        }

        /// <summary>
        /// Removes every profiling marker and redraws; documentChanged calls this, so any edit
        /// drops the hotspots.
        /// </summary>
        private void ClearProfilingMarkers()
        {
            foreach (var vMarker in profilingMarkers)
            {
                textEditor.TextMarkerService.Remove(vMarker);
            }

            profilingMarkers.Clear();
            textEditor.TextArea.TextView.Redraw();
        }

        public bool HasSelection
        {
            get
            {
                return !EditorTextArea.Selection.IsEmpty;
            }
        }

        /// <summary>
        /// quiteMode finds a match without selecting it, but searchOffset still moves past the
        /// match. The return value is the match index, -1, or -2 (see below).
        /// </summary>
        public int FindNext(string what, FindOptions options, bool quiteMode)
        {
            int vResult = -1;
            string vText = DocumentText;

            int vFrom, vTo;
            GetSearchBounds(vText, out vFrom, out vTo, options.SearchUp);

            // A to bound of 0 means nothing lies before the offset for an upward search, or the
            // text is empty, so FindIndex is not called.
            vResult = vTo > 0 ? FindIndex(vText, what, vFrom, vTo, options) : -1;

            if ((vResult > -1) && (!quiteMode))
                SelectFound(vResult, what.Length);

            // lets remember where did the previous search ended, so ctrl-N/F3 (FindNext hotkey) can work
            if (vResult > -1)
            {
                // Searching up, the next search ends at the start of this match; searching down,
                // it starts after it, so repeated calls step through the matches.
                if (options.SearchUp)
                    searchOffset = vResult;
                else
                    searchOffset = vResult + what.Length;
            }

            // try once again
            if ((searchStart != -1) && (searchStart != vFrom) && (searchEnd != -1) && vResult == -1)
                vResult = -2;

            // -2 means a search inside a range that did not begin at the range start found
            // nothing. After ResetSearchStart puts the offset back at the range edge, another call
            // covers the whole range.
            return vResult;
        }

        /// <summary>
        /// Bounds start as the whole text, and one side is moved to searchOffset. A captured range
        /// then pulls back any bound lying outside it. Example: length 100, offset 40 and range 30
        /// to 60 give 40 to 60 downward and 30 to 40 upward.
        /// </summary>
        private void GetSearchBounds(string text, out int from, out int to, bool searchUp)
        {
            from = 0;
            to = text.Length; // farest limit

            if (searchUp)
                to = searchOffset;                
            else
                from = searchOffset;

            if (searchStart != -1)
                if (from < searchStart || from > searchEnd)
                    from = searchStart;

            if (searchEnd != -1)
                if (to > searchEnd || to < searchStart)
                    to = searchEnd;
        }

        //two different search methods where "WholeWord" is used to decide
        private int FindIndex(string text, string what, int fromIndex, int toIndex, FindOptions options)
        {
            // Returns an absolute index into text, or -1. With WholeWord the slice from fromIndex
            // to toIndex is matched with \b on both sides; the last match is taken upward and the
            // first downward, then shifted by fromIndex. Example: the whole word "a" in "a ab a"
            // matches at 0 and 5, not inside "ab".
            if (options.WholeWord)
            {
                MatchCollection vResult = Regex.Matches(text.Substring(fromIndex, toIndex - fromIndex), @"\b" + Regex.Escape(what) + @"\b", options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
                Match vReturnResult = null;
                if (vResult.Count == 0)
                    return -1;

                if (options.SearchUp)
                    vReturnResult = vResult[vResult.Count - 1];
                else
                    vReturnResult = vResult[0];

                int vInd = vReturnResult.Index;

                if (vInd != -1)
                    vInd = vReturnResult.Index + fromIndex;

                return vInd;
            }
            else
            {
                // Both branches compare ordinally, and case is ignored unless MatchCase is set.
                StringComparison vMode = options.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

                // LastIndexOf starts at toIndex - 1 and scans toIndex - fromIndex characters, so an
                // upward search covers [fromIndex, toIndex). toIndex must be above 0; FindNext
                // checks this before calling.
                if (options.SearchUp)
                    return text.LastIndexOf(what, toIndex - 1, toIndex - fromIndex, vMode);
                else
                    return text.IndexOf(what, fromIndex, toIndex - fromIndex, vMode);

            }
        }
        #endregion

        /// <summary>
        /// Replaces the whole selection only when the search text matches at the selection's very
        /// start. Example: a selection "foo bar" with "foo" matches at 0, so all seven characters
        /// are replaced.
        /// </summary>
        public bool ReplaceSelection(string what, string to, FindOptions options)
        {
            if (!HasSelection)
                return false;

            string vReplMatchIn0 = EditorTextArea.Selection.GetText();

            int vOffset = FindIndex(vReplMatchIn0, what, 0, vReplMatchIn0.Length, options);
            if (vOffset == 0)
            {
                ICSharpCode.AvalonEdit.Editing.Selection vSelection = EditorTextArea.Selection;

                int vStartOffset = textEditor.Document.GetOffset(vSelection.StartPosition.Location);
                textEditor.Document.Replace(vStartOffset, vSelection.Length, to);

                // The next search continues after the inserted text, or from its start when
                // searching up.
                searchOffset = vStartOffset + to.Length;

                if (options.SearchUp)
                    searchOffset = vStartOffset;

                return true;
            }

            return false;
        }

        /// <summary>
        /// The search text is escaped for the regular expression, so its special characters match
        /// literally. Example: a replacement "$1" becomes "$$1" and inserts the two characters
        /// "$1". Returns true even when nothing matched.
        /// </summary>
        public bool ReplaceAll(string what, string to, FindOptions options, bool inSelection)
        {
            string vReplMatchIn0 = inSelection ? EditorTextArea.Selection.GetText() : textEditor.Document.Text;

            string vSearched = System.Text.RegularExpressions.Regex.Escape(what);
            // Every "$" in to is doubled so it is inserted literally, and what is escaped and
            // matched literally.
            string vReplaceRes = System.Text.RegularExpressions.Regex.Replace(vReplMatchIn0
                                                , options.WholeWord ? @"\b" + vSearched + @"\b" : vSearched
                                                , to.Replace("$", "$$")
                                                , options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase
                                                );

            if (vReplaceRes != vReplMatchIn0)
            {
                // For a selection, vReplMatchIn0.Length characters from the start of the
                // selection are replaced.
                if (inSelection)
                    textEditor.Document.Replace(EditorTextArea.Selection.SurroundingSegment.Offset, vReplMatchIn0.Length, vReplaceRes);
                else
                    textEditor.Document.Replace(0, vReplMatchIn0.Length, vReplaceRes);
            }

            return true;
        }

        /// <summary>
        /// Captures the selection as the search range only if it contains the caret, and puts
        /// searchOffset at the range edge that matches the direction; otherwise the offsets stay as
        /// they are.
        /// </summary>
        public void CaptureSelectionRange(FindOptions options)
        {
            Selection vSelection = EditorTextArea.Selection;

            if ((vSelection != null) && (!vSelection.IsEmpty))
                if (vSelection.Contains(EditorTextArea.Caret.Offset))
                {
                    searchStart = textEditor.Document.GetOffset(vSelection.StartPosition.Location);
                    searchEnd = textEditor.Document.GetOffset(vSelection.EndPosition.Location);

                    if (options.SearchUp)
                        searchOffset = searchEnd;
                    else
                        searchOffset = searchStart;
                }
        }

        /// <summary>
        /// Returns the selected text and its offsets only when the selection contains the caret; in
        /// every other case both offsets are -1 and the text is null.
        /// </summary>
        public string GetSelectionRange(out int start, out int end)
        {
            Selection vSelection = EditorTextArea.Selection;

            if ((vSelection != null) && (!vSelection.IsEmpty))
                if (vSelection.Contains(EditorTextArea.Caret.Offset))
                {
                    start = textEditor.Document.GetOffset(vSelection.StartPosition.Location);
                    
                    end = textEditor.Document.GetOffset(vSelection.EndPosition.Location);

                    return vSelection.GetText();
                }

            start = -1;
            end = -1;

            return null;
        }

        /// <summary>
        /// Selects the captured search range again, if one is set.
        /// </summary>
        public void SelectFoundRange()
        {
            if ((searchStart != -1) && (searchEnd != -1))
                SelectRange(searchStart, searchEnd);
        }

        /// <summary>
        /// When the caret moves, caretPositionChanged resets searchOffset to the match start and
        /// clears searchStart and searchEnd; the assignment after SelectRange moves searchOffset
        /// past the match.
        /// </summary>
        private void SelectFound(int index, int count)
        {
            SelectRange(index, index + count);
            searchOffset = index + count;
        }

        public int GetColumn(int offset)
        {
            return EditorTextArea.Document.GetLocation(offset).Column;
        }
        /// <summary>
        /// Returns the full text of the line holding the offset, without its delimiter.
        /// </summary>
        public string GetLineTextAt(int offset)
        {
            return EditorTextArea.Document.GetText(EditorTextArea.Document.GetLineByOffset(offset));
        }

        public CaretContext GetCaretLocation()
        {
            return new CaretContext(EditorTextArea.Document.FileName, EditorTextArea.Caret.Offset, EditorTextArea.Caret);
        }

        /// <summary>
        /// On every document change this refreshes the nav bar, updates the changed state, marks
        /// folding dirty, syncs the undo and redo buttons and drops the profiling hotspots; errors
        /// are logged.
        /// </summary>
        void documentChanged(object sender, DocumentChangeEventArgs e)
        {
            try
            {
                textEditor.UpdateNavBar(navBar);

                // While DocumentText is being set, isTextSetting is false, so a programmatic load
                // only notifies listeners and doesn't mark the document changed unless isLoading
                // is set.
                if (isTextSetting || isLoading)
                    SetChanged(true);
                else
                    raiseOnChangeEvent();

                if (FoldingEnabled)
                {
                    // нужно пометить. Потом - будет фоновый парсинг. 
                    foldingDirty = true;
                }

                if (CanUndo != undoButton.Enabled)
                    undoButton.Enabled = CanUndo;

                if (CanRedo != redoButton.Enabled)
                    redoButton.Enabled = CanRedo;

                ClearProfilingMarkers();
            }
            catch (Exception vE)
            {
                Utils.LogException(vE);
            }
        }

        /// <summary>
        /// Records a navigation point only for the caret's own events, refreshes the nav bar's
        /// remembered location and drops any captured search range, so the next search starts at
        /// the caret.
        /// </summary>
        void caretPositionChanged(object sender, EventArgs e)
        {
            if (sender == EditorTextArea.Caret)
                NavigationHistory.AddLocation((INavigationPoint)GetCaretLocation());

            navBar.SetRememberedLocation(EditorTextArea.Caret.Location);

            //Set searchOffset/searchStart/searchEnd back to default as whenever we start a new search we want to remember the current location
            searchOffset = EditorTextArea.Caret.Offset;
            searchStart = -1;
            searchEnd = -1;

            if (CanNavigateBack != navigateBackButton.Enabled)
            {
                navigateBackButton.Enabled = CanNavigateBack;
            }
            if (CanNavigateForward != navigateForwardButton.Enabled)
            {
                navigateForwardButton.Enabled = CanNavigateForward;
            }
        }

        private void textAreaMouseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Returns null at offset 0, otherwise the word found at the caret offset.
        /// </summary>
        public string GetWordAtCaret()
        {
            if (textEditor.TextArea.Caret.Offset > 0)
                return TextUtilities.FindWordByOffset(textEditor.Document, textEditor.TextArea.Caret.Offset);
            else
                return null;
        }

        /// <summary>
        /// start and end are one-based columns with end exclusive. Example: a line at offset 50
        /// with start 3 and end 7 returns the four characters at offsets 52 to 55.
        /// </summary>
        public string GetLineText(int lineNumber, int start, int end)
        {
            var vOffsetBegin = textEditor.Document.GetLineByNumber(lineNumber).Offset;
            
            var vText = EditorTextArea.Document.GetText(vOffsetBegin + start - 1, end - start);
            return vText;
        }

        /// <summary>
        /// Показ полной(!) информации о переменной по нахождению мышки на ней при дебаге
        /// </summary>
        private void textEditor_MouseHover(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // Nothing is shown while isLoading is set.
            if (isLoading)
                return;

            #region Antibug: This function can be called unlimited times and spam with printed line. To avoid it, there is flag

            // --------------------------- Ignore second event
            previousHoverText = hoverText;
            // ---------------------------

            hoverText = "";

            #endregion Antibug


            try
            {
                DebugSession vDebugger = CurrentDebugger;

                if (vDebugger != null && vDebugger.IsActive)
                {
                    string vText = null;
                    // The position is null when the mouse is not over text, and then no word is
                    // evaluated.
                    var vPnt = textEditor.GetPositionFromPoint(e.GetPosition(textEditor.TextArea));
                    if (vPnt != null)
                    {
                        vText = TextUtilities.FindWordByOffset(textEditor.Document, textEditor.Document.GetOffset(vPnt.Value.Location));
                    }

                    if (!string.IsNullOrEmpty(vText))
                    {
                        // The word under the mouse is evaluated by the active debug session; a
                        // null result leaves hoverText empty.
                        var vData = vDebugger.Evaluate(vText);
                        if (vData != null)
                        {
                            hoverText = vText + " = " + vData;
                        }
                    }
                }

                // Long values are cut. Example: with MaxHoverLength at 2000, a 5000-character
                // value shows its first 2000 characters followed by "  ...".
                if (hoverText.Length > MaxHoverLength)
                {
                    hoverText = hoverText.Substring(0, MaxHoverLength) + "  ...";
                }

                // The tooltip is set only when the text differs from the last mouse move, because
                // this handler runs on every move. When not debugging, hoverText is empty, so
                // leaving a variable sets the tooltip to empty once. The program's tooltip has no
                // display time or width of its own.
                if (previousHoverText != hoverText)
                {                    
                    TooltipTypes.ToolTipR.Instance().SetTooltip(this, hoverText, AdvancedControls.TooltipPlacement.Bottom, default(Rectangle), true);
                }
            }
            catch (Exception) { }
        }

        #region Methods

        /// <summary>
        /// Reapplies theme colours, toolbar images and separator borders, then picks the
        /// highlighting for the editor. The editor part runs only when the editor exists.
        /// </summary>
        public void ThemeChanged()
        {
            // DOCKING PANEL
            toolBarPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;

            commentButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_commit.png", false);
            uncommentButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_uncommit.png", false);
            findButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_search.png", false);
            replaceButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_replace.png", false);
            undoButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_undo.png", false);
            redoButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_redo.png", false);

            navigateBackButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_arrow_left.png", false);
            navigateForwardButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_arrow_right.png", false);

            logButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.16x16_icon_log.png", false);

            for (int io = 0; io < separators.Count; io++)
            {
                Controls2.ColoredPanel vControl = separators[io];

                vControl.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
                vControl.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;
            }

            if (textEditor != null)
            {
                SyntaxInfo vSyntaxInfo = null;

                if (currentModule != null)
                {
                    vSyntaxInfo = SyntaxRegistry.Current().GetSyntaxInfo(currentModule.ModuleLanguage);
                    // если не нашли - определяем прграммный модуль вручную, по его расширению
                }
                // When the module's language gives no usable syntax, the file extension decides,
                // and an unknown extension falls back to plain text; with no path the syntax stays
                // as it was.
                if (vSyntaxInfo == null || vSyntaxInfo.OfficialLanguage == ProgramLanguage.Unknown)
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        string vExt = Path.GetExtension(filePath);
                        if (SyntaxRegistry.Current().GetExtensions().Contains(vExt))
                            vSyntaxInfo = SyntaxRegistry.Current().GetSyntaxInfo(vExt);
                        else
                            vSyntaxInfo = SyntaxRegistry.Current().GetSyntaxInfo(ProgramLanguage.PlainText);
                    }
                }

                // "VS-C#" is used when no syntax info was found at all, for example with neither a
                // module nor a file path.
                textEditor.ApplyTheme(vSyntaxInfo != null ? vSyntaxInfo.HighlightingName : "VS-C#");

                textEditor.ThemeChange(AdapterUtils.convertHTMLToColor(AppContext2.Instance.ThemeColors.Colors.scrollbackgroundColor),
                AdapterUtils.convertHTMLToColor(AppContext2.Instance.ThemeColors.Colors.scrollThumbColor),
                AdapterUtils.convertHTMLToColor(AppContext2.Instance.ThemeColors.Colors.scrollThumbHoverColor));

                navBar.ApplyTheme(AppContext2.Instance.GetTheme().ToString());
            }
        }

        /// <summary>
        /// Copies only red, green and blue, so the result is always fully opaque.
        /// </summary>
        private System.Windows.Media.Color ToMediaColor(Color color)
        {
            return System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);
        }

        /// <summary>
        /// Both find and replace buttons do nothing when no builder exists.
        /// </summary>
        void findButton_Click(object sender, EventArgs e)
        {
            BuilderManager.Instance?.SetFindReplaceMode(false);
        }

        void replaceButton_Click(object sender, EventArgs e)
        {
            BuilderManager.Instance?.SetFindReplaceMode(true);
        }

        void commentButton_Click(object sender, EventArgs e)
        {
            ShowSearchPanel();
        }

        void uncommentButton_Click(object sender, EventArgs e)
        {
            HideSearchPanel();
        }

        void undoButton_Click(object sender, EventArgs e)
        {
            UndoEdit();
        }

        void redoButton_Click(object sender, EventArgs e)
        {
            RedoEdit();
        }

        /// <summary>
        /// After navigating, focus goes back to the text area so typing continues in the editor.
        /// </summary>
        void navigateBackButton_Click(object sender, EventArgs e)
        {
            NavigationHistory.Navigate(-1);

            EditorTextArea.Focus();
        }

        void navigateForwardButton_Click(object sender, EventArgs e)
        {
            NavigationHistory.Navigate(1);

            EditorTextArea.Focus();
        }

        /// <summary>
        /// Only the family name, the size and bold are carried over from the WinForms font; italic
        /// and underline are not.
        /// </summary>
        void SetEditorFont(Font font)
        {
            textEditor.FontFamily = new System.Windows.Media.FontFamily(font.FontFamily.Name);
            textEditor.FontSize = font.Size;
            textEditor.FontWeight = font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base panel
        /// dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the toolbar, the editor and the nav bar, hosts the two WPF controls through
        /// ElementHost, and wires each button's Click handler. The log button and the separators
        /// are added later by the constructor.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            toolBarPanel = new Panel();
            textEditor = new CodeEditor();
            navBar = new NavBar(textEditor.TextArea);

            editorHost = new System.Windows.Forms.Integration.ElementHost();
            navBarHost = new System.Windows.Forms.Integration.ElementHost();

            undoButton = new AdvancedButton();
            redoButton = new AdvancedButton();
            navigateBackButton = new AdvancedButton();
            navigateForwardButton = new AdvancedButton();
            findButton = new AdvancedButton();
            replaceButton = new AdvancedButton();
            commentButton = new AdvancedButton();
            uncommentButton = new AdvancedButton();

            toolBarPanel.SuspendLayout();
            this.SuspendLayout();

            // panel1
            toolBarPanel.BackColor = System.Drawing.Color.WhiteSmoke;
            toolBarPanel.Controls.Add(this.navBarHost);
            toolBarPanel.Controls.Add(this.uncommentButton);
            toolBarPanel.Controls.Add(this.commentButton);
            toolBarPanel.Controls.Add(this.replaceButton);
            toolBarPanel.Controls.Add(this.findButton);
            toolBarPanel.Controls.Add(this.navigateForwardButton);
            toolBarPanel.Controls.Add(this.navigateBackButton);
            toolBarPanel.Controls.Add(this.redoButton);
            toolBarPanel.Controls.Add(this.undoButton);
            toolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
            toolBarPanel.Location = new System.Drawing.Point(0, 0);
            toolBarPanel.Name = "panel1";
            toolBarPanel.Height = 27;
            toolBarPanel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
            toolBarPanel.TabIndex = 2;

            // undoButton
            this.undoButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.undoButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.undoButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.undoButton.Name = "undoButton";
            this.undoButton.Size = new System.Drawing.Size(25, 25);
            this.undoButton.TabIndex = 36;
            this.undoButton.Click += new System.EventHandler(this.undoButton_Click);
            this.undoButton.Tooltip = "Undo";

            // redoButton
            this.redoButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.redoButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.redoButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.redoButton.Name = "redoButton";
            this.redoButton.Size = new System.Drawing.Size(25, 25);
            this.redoButton.TabIndex = 37;
            this.redoButton.Click += new System.EventHandler(this.redoButton_Click);
            this.redoButton.Tooltip = "Redo";

            // navigateBackward
            this.navigateBackButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.navigateBackButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.navigateBackButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.navigateBackButton.Name = "navigateBackward";
            this.navigateBackButton.Size = new System.Drawing.Size(25, 25);
            this.navigateBackButton.TabIndex = 36;
            this.navigateBackButton.Click += new System.EventHandler(this.navigateBackButton_Click);
            this.navigateBackButton.Tooltip = "Navigate Backward";

            // navigateForward
            this.navigateForwardButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.navigateForwardButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.navigateForwardButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.navigateForwardButton.Name = "navigateForward";
            this.navigateForwardButton.Size = new System.Drawing.Size(25, 25);
            this.navigateForwardButton.TabIndex = 37;
            this.navigateForwardButton.Click += new System.EventHandler(this.navigateForwardButton_Click);
            this.navigateForwardButton.Tooltip = "Navigate Forward";

            // findButton
            this.findButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.findButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.findButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.findButton.Name = "findButton";
            this.findButton.Size = new System.Drawing.Size(25, 25);
            this.findButton.TabIndex = 38;
            this.findButton.Click += new System.EventHandler(this.findButton_Click);
            this.findButton.Tooltip = "Find";

            // replaceButton
            this.replaceButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.replaceButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.replaceButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.replaceButton.Name = "replaceButton";
            this.replaceButton.Size = new System.Drawing.Size(25, 25);
            this.replaceButton.TabIndex = 39;
            this.replaceButton.Click += new System.EventHandler(this.replaceButton_Click);
            this.replaceButton.Tooltip = "Replace";

            // commentButton
            this.commentButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.commentButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.commentButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.commentButton.Name = "commentButton";
            this.commentButton.Size = new System.Drawing.Size(25, 25);
            this.commentButton.TabIndex = 40;
            this.commentButton.Click += new System.EventHandler(this.commentButton_Click);
            this.commentButton.Tooltip = "Comment";

            // uncommentButton
            this.uncommentButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.uncommentButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uncommentButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.uncommentButton.Name = "uncommentButton";
            this.uncommentButton.Size = new System.Drawing.Size(25, 25);
            this.uncommentButton.TabIndex = 41;
            this.uncommentButton.Click += new System.EventHandler(this.uncommentButton_Click);
            this.uncommentButton.Tooltip = "Uncomment";

            // textEditor
            this.textEditor.AllowDrop = true;
            this.textEditor.Name = "textEditorControl1";
            this.textEditor.ActiveDocument = null;
            this.textEditor.TabIndex = 1;
            this.textEditor.Text = "";
            this.textEditor.IsEnabled = true;

            this.editorHost.Child = textEditor;
            this.editorHost.Dock = System.Windows.Forms.DockStyle.Fill;

            // navBarWPFHost
            this.navBarHost.Child = navBar;
            this.navBarHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.navBarHost.Name = "navBarWPFHost";
            this.navBarHost.Size = new System.Drawing.Size(330, 25);

            // Editor
            this.ClientSize = new System.Drawing.Size(591, 427);
            this.Controls.Add(editorHost);
            this.Controls.Add(toolBarPanel);
            this.Name = "Editor";
            this.Text = "Editor";
            toolBarPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Fields

        private string guid;

        private ProgramModule currentModule;

        // The file path and name
        private string filePath;

        private EditorsPanel parentPanel;

        /// <summary>
        /// When set, mouse moves show nothing, and document changes mark the document changed even
        /// during a programmatic text set.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// The execution-line marker currently shown; it stays referenced after ClearCurrentLine
        /// removes it from the list.
        /// </summary>
        private EditorMarkers.LineMarker currentBreakPoint;

        private AdvancedButton logButton;

        /// <summary>The tool bar's button that shows or hides the pane under the editor (the errors list).</summary>
        internal AdvancedButton BottomPanelButton
        {
            get { return logButton; }
        }

        // navbar part
        private List<Controls2.ColoredPanel> separators;

        private List<string> wordSeparators;

        /// <summary>
        /// Returned by every toggle path that ends with no breakpoint on the line, so callers
        /// always get a marker object back.
        /// </summary>
        private LineMarker noBreakPoint;

        private bool foldingEnabled;

        private bool isDebuggable;

        /// <summary>
        /// Set by document edits and by a failed folding pass; AdvanceParseCounter starts a new
        /// pass while it is set and no pass is running.
        /// </summary>
        private bool foldingDirty;

        /// <summary>
        /// True from StartFoldingParse until the worker's finally block, so only one folding pass
        /// is pending at a time.
        /// </summary>
        private bool isFoldingParsing;

        /// <summary>
        /// Cycles 0 to 3 in AdvanceParseCounter; the dirty check runs only at 0.
        /// </summary>
        private int foldingTick;

        private int foldingCount;

        private Control overlayControl;

        /// <summary>
        /// False while DocumentText replaces the text, true after the first set; documentChanged
        /// reads it to choose between marking the document changed and only raising the event.
        /// </summary>
        private bool isTextSetting;

        /// <summary>
        /// Compile and report markers owned by this panel, kept so that ClearMarkers can remove
        /// them without touching other markers.
        /// </summary>
        private List<TextMarker> markers;

        private bool isChanged;

        // FOR SEARCHING
        private int searchOffset;

        /// <summary>
        /// searchStart and searchEnd bound a captured selection range, -1 when none; caret moves,
        /// SaveSearchStart and a non-selection ResetSearchStart clear them.
        /// </summary>
        private int searchStart;

        private int searchEnd;

        /// <summary>
        /// Hotspot markers from ShowProfilingHotspots, removed on the next call or on any document
        /// change.
        /// </summary>
        private List<TextMarker> profilingMarkers;

        private string previousHoverText;

        private string hoverText;

        /// <summary>
        /// Longest hover value shown before truncation; set once in the static constructor.
        /// </summary>
        private static readonly int MaxHoverLength;

        private EventHandler OnParsingEnd;

        private CommandHandler OnExternalCommand;

        private EventHandler OnChangeEvent;

        private System.ComponentModel.Container components;

        // The editor component
        private CodeEditor textEditor;

        private ElementHost editorHost;

        private ElementHost navBarHost;

        private NavBar navBar;

        private Panel toolBarPanel;

        private AdvancedButton undoButton;

        private AdvancedButton redoButton;

        private AdvancedButton findButton;

        private AdvancedButton replaceButton;

        private AdvancedButton commentButton;

        private AdvancedButton uncommentButton;

        private AdvancedButton navigateBackButton;

        private AdvancedButton navigateForwardButton;

        #endregion

        #region Methods

        /// <summary>
        /// Sets MaxHoverLength to 2000 before any instance is made.
        /// </summary>
        static EditorPanel()
        {
            MaxHoverLength = 2000;
        }

        /// <summary>
        /// Sorts profiling statements with the most total time first, and with equal times the
        /// higher hit count first.
        /// </summary>
        private class ProfilingStatementComparer : IComparer<ProfilingStatement>
        {
            public int Compare(ProfilingStatement x, ProfilingStatement y)
            {
                // descending order
                int vCompare = y.TotalTime.CompareTo(x.TotalTime);
                if(vCompare != 0)
                {
                    return vCompare;
                }                
                return y.HitCount.CompareTo(x.HitCount);
            }
        }
        #endregion
    }
}
