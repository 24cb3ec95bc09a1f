/*
 * Shows and edits five note fields (title, subject, author, keywords, comment) for the selected
 * image thumbnails, and passes edits to its host through events instead of writing them itself.
 * The host calls UpdateNotes with the selection, which fills the boxes from image metadata and
 * takes a snapshot of them as default values. IsChanged compares the boxes with that snapshot, and
 * UpdateView enables Set and Clear only while they differ. When the host has read the Text*
 * properties after WantSet, it calls RewritingFinished so the saved text becomes the new snapshot.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using System.Text;

using AppInfo;
using CommandInterface;
using WelmeRa.Controls;

namespace ImagingShop.Controls
{
		public sealed class NotesControl : UserControl
		{
				/// <summary>
				/// Matches the 144-pixel height that InitializeComponent gives the control.
				/// </summary>
				public const int DEFAULT_HEIGHT = 144;
				private const string MSG_SAVE_CHANGES = "Notes has been changed. Save changes?";

				private TextBox tbTitle;
				private TextBox tbSubject;
				private TextBox tbAuthor;
				private TextBox tbKeywords;
				private TextBox tbComment;
				/// <summary>
				/// The designer lays out only these placeholder panels; the constructor fills each
				/// with a PushButton docked to fill it.
				/// </summary>
				private Panel pChange;
				private PushButton bChange;
				private Panel pSet;
				private Panel pNext;
				private Panel pClear;
				private PushButton bSet;
				private PushButton bNext;
				private PushButton bClear;
				private Panel pHide;
				private Panel pNotes;
				private PushButton bHide;
				private System.Windows.Forms.Label lTitle;
				private System.Windows.Forms.Label lSubject;
				private System.Windows.Forms.Label lAuthor;
				private System.Windows.Forms.Label lKeywords;
				private System.Windows.Forms.Label lComment;
				/// <summary> 
				/// Required designer variable.
				/// </summary>
				private System.ComponentModel.Container components = null;

				/// <summary>
				/// Backing delegates for the three events; add and remove lock on the instance so
				/// that subscribing from several threads does not lose handlers.
				/// </summary>
				private EventHandler wantSet;
				public event EventHandler WantSet
				{
						add
						{
								lock(this)
								{
										wantSet += value;
								}
						}
						remove
						{
								lock(this)
								{
										wantSet -= value;
								}
				  	}
				}

				private EventHandler wantNext;
				public event EventHandler WantNext
				{
						add
						{
								lock(this)
								{
										wantNext += value;
								}
						}
						remove
						{
								lock(this)
								{
										wantNext -= value;
								}
				  	}
				}

				private EventHandler wantHide;
				public event EventHandler WantHide
				{
						add
						{
								lock(this)
								{
										wantHide += value;
								}
						}
						remove
						{
								lock(this)
								{
										wantHide -= value;
								}
				  	}
				}

				public string TextTitle
				{
						get
						{
								return tbTitle.Text;
						}
				}
				public string TextSubject
				{
						get
						{
								return tbSubject.Text;
						}
				}
				public string TextAuthor
				{
						get
						{
								return tbAuthor.Text;
						}
				}
				public string TextKeywords
				{
						get
						{
								return tbKeywords.Text;
						}
				}
				public string TextComment
				{
						get
						{
								return tbComment.Text;
						}
				}

				/// <summary>
				/// True as soon as any box differs from the snapshot taken by SetDefaultValues,
				/// using ordinal string comparison.
				/// </summary>
				private bool IsChanged
				{
						get
						{
								return !(tbTitle.Text.Equals(defaultTitle) && tbSubject.Text.Equals(defaultSubject) && tbAuthor.Text.Equals(defaultAuthor) && tbKeywords.Text.Equals(defaultKeywords) && tbComment.Text.Equals(defaultComment));
						}
				}

				/// <summary>
				/// Snapshot of the box contents at the last load or rewrite; it starts empty, so
				/// any text typed before the first UpdateNotes counts as a change.
				/// </summary>
				private string defaultTitle = string.Empty;
				private string defaultSubject = string.Empty;
				private string defaultAuthor = string.Empty;
				private string defaultKeywords = string.Empty;
				private string defaultComment = string.Empty;

				/// <summary>
				/// Set while UpdateNotes fills the boxes, so that the TextChanged events this
				/// causes do not recompute the buttons against the old snapshot.
				/// </summary>
				private bool updating;

				public NotesControl()
				{
						// This call is required by the Windows.Forms Designer.
						InitializeComponent();

						// The buttons must exist before Translate runs, because it sets their
						// Text.
						bChange = new PushButton(); 
						bChange.Dock = DockStyle.Fill;
						bChange.Parent = pChange;

						bSet = new PushButton(); 
						bSet.Dock = DockStyle.Fill;
						bSet.Parent = pSet;

						bNext = new PushButton(); 
						bNext.Dock = DockStyle.Fill;
						bNext.Parent = pNext;

						bClear = new PushButton(); 
						bClear.Dock = DockStyle.Fill;
						bClear.Parent = pClear;

						bHide = new PushButton(); 
						bHide.Dock = DockStyle.Fill;
						bHide.Parent = pHide;

						// Translate passes Name as the translation context; InitializeComponent
						// has already set it to "NotesControl".
						Translate();

						// One shared handler for all five boxes: every edit rechecks IsChanged.
						EventHandler ehTextBoxOnTextChanged = new EventHandler(TextBoxOnTextChanged);
						tbTitle.TextChanged += ehTextBoxOnTextChanged;
						tbSubject.TextChanged += ehTextBoxOnTextChanged;
						tbAuthor.TextChanged += ehTextBoxOnTextChanged;
						tbKeywords.TextChanged += ehTextBoxOnTextChanged;
						tbComment.TextChanged += ehTextBoxOnTextChanged;
						// Return in any of the five boxes, including the multiline comment box,
						// runs Set instead of inserting a newline.
						KeyEventHandler kehTextBoxOnKeyDown = new KeyEventHandler(TextBoxOnKeyDown);
						tbTitle.KeyDown += kehTextBoxOnKeyDown;
						tbSubject.KeyDown += kehTextBoxOnKeyDown;
						tbAuthor.KeyDown += kehTextBoxOnKeyDown;
						tbKeywords.KeyDown += kehTextBoxOnKeyDown;
						tbComment.KeyDown += kehTextBoxOnKeyDown;

						bChange.Click += new EventHandler(ButtonChangeOnClick);
						bSet.Click += new EventHandler(ButtonSetOnClick);
						bNext.Click += new EventHandler(ButtonNextOnClick);
						bClear.Click += new EventHandler(ButtonClearOnClick);

						bHide.Click += new EventHandler(ButtonHideOnClick);
				}

				/// <summary>
				/// Public so the host can re-run it when the language changes.
				/// </summary>
				public void Translate()
				{
						lTitle.Text = MainClass.Language.Translate("Title:", Name);
						lSubject.Text = MainClass.Language.Translate("Subject:", Name);
						lAuthor.Text = MainClass.Language.Translate("Author:", Name);
						lKeywords.Text = MainClass.Language.Translate("Keywords:", Name);
						lComment.Text = MainClass.Language.Translate("Comment:", Name);

						bChange.Text = MainClass.Language.Translate("Change...", Name);
						bSet.Text = MainClass.Language.Translate("Set", Name);
						bNext.Text = MainClass.Language.Translate("Next", Name);
						bClear.Text = MainClass.Language.Translate("Clear", Name);
						bHide.Text = MainClass.Language.Translate("Hide", Name);
				}

				/// <summary>
				/// Fills the boxes from the selection and resets the snapshot, so the freshly
				/// loaded values count as unchanged.
				/// </summary>
				public void UpdateNotes(ThumbnailCollection thumbnails)
				{
						// With no selection, the panel is only disabled; the boxes keep their
						// previous text.
						if(thumbnails == null || thumbnails.Count == 0)
						{
								DisableControls();
								return;
						}
						foreach(Thumbnail thumbnail in thumbnails)
						{
								// Any selected item that is not an image thumbnail, or whose image
								// format tag is not JPEG, disables the whole panel; notes are
								// edited only when every selection is a JPEG image, the one format
								// the LosslessRewriter writes notes into.
								if(!(thumbnail is ImageThumbnail) || (thumbnail is ImageThumbnail && !((SupportedImageFormat)Convert.ToInt32(((ImageThumbnail)thumbnail).Metadata.GetTag(TagKey.ImageFormat).Data)).Equals(SupportedImageFormat.JPEG)))
								{
										DisableControls();
										return;
								}
						}
						EnableControls();

						updating = true;

						// A single image shows its own values, with keywords normalized by
						// UnifyKeywords.
						if(thumbnails.Count == 1)
						{
								// The cast cannot fail, because the loop above returned early on
								// any non-image thumbnail.
								ImagingShop.Services.MetadataCollection tags = ((ImageThumbnail)thumbnails[0]).Metadata;
								SetText(tbTitle, tags, TagKey.XPTitle);
								SetText(tbSubject, tags, TagKey.XPSubject);
								SetText(tbAuthor, tags, TagKey.XPAuthor);
								SetText(tbKeywords, tags, TagKey.XPKeywords);
								SetText(tbComment, tags, TagKey.XPComment);
						}
						else
						{
								// Each stack collects one raw value per image for one field, with
								// an empty string where the tag is missing, so every stack has one
								// entry per image.
								Stack spTitles = new Stack();
								Stack spSubjects = new Stack();
								Stack spAuthors = new Stack();
								Stack spKeywords = new Stack();
								Stack spComments = new Stack();
								// Ends as the last image in the selection; the loop above
								// guarantees at least two images, so it is not null below.
								ImageThumbnail thumbnail = null;
								foreach(Thumbnail tnThumbnail in thumbnails)
								{
										if(tnThumbnail is ImageThumbnail)
										{
												thumbnail = (ImageThumbnail)tnThumbnail;

												ImagingShop.Services.MetadataCollection tags = thumbnail.Metadata;
												if(tags.ContainsTag(TagKey.XPTitle))
												{
														spTitles.Push(tags.GetTag(TagKey.XPTitle).Data);
												}
												else
												{
														spTitles.Push(string.Empty);
												}
												if(tags.ContainsTag(TagKey.XPSubject))
												{
														spSubjects.Push(tags.GetTag(TagKey.XPSubject).Data);
												}
												else
												{
														spSubjects.Push(string.Empty);
												}
												if(tags.ContainsTag(TagKey.XPAuthor))
												{
														spAuthors.Push(tags.GetTag(TagKey.XPAuthor).Data);
												}
												else
												{
														spAuthors.Push(string.Empty);
												}
												if(tags.ContainsTag(TagKey.XPKeywords))
												{
														spKeywords.Push(tags.GetTag(TagKey.XPKeywords).Data);
												}
												else
												{
														spKeywords.Push(string.Empty);
												}
												if(tags.ContainsTag(TagKey.XPComment))
												{
														spComments.Push(tags.GetTag(TagKey.XPComment).Data);
												}
												else
												{
														spComments.Push(string.Empty);
												}
										}
								}

								// For each field, the Check result on that field's stack decides
								// whether the last image's value is shown or the box is left
								// empty.
								ImagingShop.Services.SameValuesChecker sameValues = new ImagingShop.Services.SameValuesChecker();

								SetText(tbTitle, spTitles, sameValues, thumbnail.Metadata, TagKey.XPTitle);
								SetText(tbSubject, spSubjects, sameValues, thumbnail.Metadata, TagKey.XPSubject);
								SetText(tbAuthor, spAuthors, sameValues, thumbnail.Metadata, TagKey.XPAuthor);
								SetText(tbKeywords, spKeywords, sameValues, thumbnail.Metadata, TagKey.XPKeywords);
								SetText(tbComment, spComments, sameValues, thumbnail.Metadata, TagKey.XPComment);

								sameValues = null;
						}
						// Taken after filling, so a field left empty because the values differ
						// counts as unchanged until the user types in it.
						SetDefaultValues();

						updating = false;
				}

				/// <summary>
				/// Called by the host after it has written the notes: the current text becomes the
				/// new snapshot, which disables Set and Clear again.
				/// </summary>
				public void RewritingFinished()
				{
						SetDefaultValues();
						UpdateView();
				}

				private void TextBoxOnTextChanged(Object obj, EventArgs ea)
				{
						UpdateView();
				}
				private void TextBoxOnKeyDown(Object obj, KeyEventArgs kea)
				{
						// Marking the key as handled stops the TextBox from processing Return
						// itself.
						if(kea.KeyCode.Equals(Keys.Return))
						{
								kea.Handled = true;
								PerformSet();
						}
				}

				private void ButtonChangeOnClick(Object obj, EventArgs ea)
				{
						// The keywords box is read-only, so this dialog is the only way to edit
						// keywords; accepting it fires TextChanged and updates the buttons.
						KeywordsDialog dialog = new KeywordsDialog(tbKeywords.Text);
						if(dialog.ShowDialog().Equals(DialogResult.OK))
						{
								tbKeywords.Text = dialog.Keywords;
						}
						// A form shown with ShowDialog is not disposed when it closes, so it is
						// disposed here.
						dialog.Dispose();
				}

				private void ButtonSetOnClick(Object obj, EventArgs ea)
				{
						PerformSet();
				}

				private void ButtonNextOnClick(Object obj, EventArgs ea)
				{
						// The prompt appears only when there are unsaved edits; answering Yes
						// saves them first.
						if(IsChanged && MsgDialog.ShowDontShowDialog(MSG_SAVE_CHANGES, MainClass.Language.Translate(MSG_SAVE_CHANGES, Name), true, MainClass.Language).Equals(DialogResult.Yes))
						{
								PerformSet();
						}
						// Raised on every path, whatever answer the prompt received, so the host
						// always moves on.
						if(wantNext != null) wantNext(this, EventArgs.Empty);
				}

				/// <summary>
				/// Clear alone does not save: it empties the boxes, which usually enables Set, and
				/// the user must still press Set to write the empty values.
				/// </summary>
				private void ButtonClearOnClick(Object obj, EventArgs ea)
				{
						Clear();
						UpdateView();
				}

				/// <summary>
				/// Forwards the click's own arguments instead of EventArgs.Empty.
				/// </summary>
				private void ButtonHideOnClick(Object obj, EventArgs ea)
				{
						if(wantHide != null) wantHide(this, ea);
				}

				/// <summary>
				/// A missing tag shows as an empty box. Only keywords are normalized, so "b; a"
				/// displays as "a,b".
				/// </summary>
				private void SetText(TextBox tb, ImagingShop.Services.MetadataCollection tags, TagKey key)
				{
						if(tags.ContainsTag(key))
						{
								tb.Text = (string)tags.GetTag(key).Data;
								if(key.Equals(TagKey.XPKeywords))
								{
										tb.Text = UnifyKeywords(tb.Text);
								}
						}
						else
						{
								tb.Text = string.Empty;
						}
				}
				/// <summary>
				/// Used only for multiple selections, where the shown value comes from the metadata
				/// passed in, not from the stack.
				/// </summary>
				private void SetText(TextBox tb, Stack values, ImagingShop.Services.SameValuesChecker sameValues, ImagingShop.Services.MetadataCollection tags, TagKey key)
				{
						if(sameValues.Check(values))
						{
								SetText(tb, tags, key);
						}
						else
						{
								tb.Text = string.Empty;
						}
				}

				/// <summary>
				/// Disabling pNotes also disables the Change button, whose panel sits inside it;
				/// Next and Hide stay usable.
				/// </summary>
				private void DisableControls()
				{
						pNotes.Enabled = false;

						UpdateView();
				}
				private void EnableControls()
				{
						pNotes.Enabled = true;

						UpdateView();
				}

				/// <summary>
				/// Set and Clear live outside pNotes, so their state is managed here instead of
				/// through the parent panel.
				/// </summary>
				private void UpdateView()
				{
						if(updating)
						{
								return;
						}
						if(!pNotes.Enabled)
						{
								pSet.Enabled = false;
								pClear.Enabled = false;
						}
						else
						{
								// Both buttons follow IsChanged: with nothing edited there is
								// nothing to save or clear.
								bool enabled = IsChanged;
								pSet.Enabled = enabled;
								pClear.Enabled = enabled;
						}
				}

				private void Clear()
				{
						tbTitle.Text = string.Empty;
						tbSubject.Text = string.Empty;
						tbAuthor.Text = string.Empty;
						tbKeywords.Text = string.Empty;
						tbComment.Text = string.Empty;
				}

				/// <summary>
				/// Copies the current box texts; every later IsChanged call compares against these
				/// copies.
				/// </summary>
				private void SetDefaultValues()
				{
						defaultTitle = tbTitle.Text;
						defaultSubject = tbSubject.Text;
						defaultAuthor = tbAuthor.Text;
						defaultKeywords = tbKeywords.Text;
						defaultComment = tbComment.Text;
				}

				/// <summary>
				/// Splits on commas and semicolons, trims the parts, sorts them and joins them with
				/// commas. Example: "b; a,c" gives ["b"," a","c"], then ["b","a","c"], then
				/// "a,b,c". An empty part is kept, so "a,,b" gives ",a,b".
				/// </summary>
				private string UnifyKeywords(string keywords)
				{
						StringBuilder sb = new StringBuilder();
						string[] keysarr = keywords.Split(new char[]{ ',', ';' });
						for(int i = 0; i < keysarr.Length; i++)
						{
								keysarr[i] = keysarr[i].Trim();
						}
						// The default string comparison is culture-sensitive, so the order can
						// depend on the current culture.
						Array.Sort(keysarr);
						for(int i = 0; i < keysarr.Length; i++)
						{
								sb.Append(keysarr[i]);
								if(i < keysarr.Length - 1)
								{
										sb.Append(',');
								}
						}
						return sb.ToString();
				}

				/// <summary>
				/// Does nothing when nothing has changed, so Enter or Set on untouched fields
				/// raises no WantSet.
				/// </summary>
				private void PerformSet()
				{
						if(IsChanged && wantSet != null) wantSet(this, EventArgs.Empty);
				}

				/// <summary> 
				/// Clean up any resources being used.
				/// </summary>
				protected override void Dispose(bool disposing)
				{
						// Disposes the designer's component container if it exists before
						// releasing the control itself.
						if(disposing && components != null)
						{
								components.Dispose();
						}
						base.Dispose(disposing);
				}

				#region Component Designer generated code
				/// <summary> 
				/// Required method for Designer support - do not modify 
				/// the contents of this method with the code editor.
				/// </summary>
				private void InitializeComponent()
				{
						this.lTitle = new System.Windows.Forms.Label();
						this.lSubject = new System.Windows.Forms.Label();
						this.lAuthor = new System.Windows.Forms.Label();
						this.lKeywords = new System.Windows.Forms.Label();
						this.lComment = new System.Windows.Forms.Label();
						this.tbTitle = new System.Windows.Forms.TextBox();
						this.tbSubject = new System.Windows.Forms.TextBox();
						this.tbAuthor = new System.Windows.Forms.TextBox();
						this.tbKeywords = new System.Windows.Forms.TextBox();
						this.tbComment = new System.Windows.Forms.TextBox();
						this.pChange = new System.Windows.Forms.Panel();
						this.pSet = new System.Windows.Forms.Panel();
						this.pNext = new System.Windows.Forms.Panel();
						this.pClear = new System.Windows.Forms.Panel();
						this.pHide = new System.Windows.Forms.Panel();
						this.pNotes = new System.Windows.Forms.Panel();
						this.pNotes.SuspendLayout();
						this.SuspendLayout();
						// 
						// lTitle
						// 
						this.lTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
						this.lTitle.Location = new System.Drawing.Point(0, 0);
						this.lTitle.Name = "lTitle";
						this.lTitle.Size = new System.Drawing.Size(80, 23);
						this.lTitle.TabIndex = 0;
						// 
						// lSubject
						// 
						this.lSubject.FlatStyle = System.Windows.Forms.FlatStyle.System;
						this.lSubject.Location = new System.Drawing.Point(0, 24);
						this.lSubject.Name = "lSubject";
						this.lSubject.Size = new System.Drawing.Size(80, 23);
						this.lSubject.TabIndex = 1;
						// 
						// lAuthor
						// 
						this.lAuthor.FlatStyle = System.Windows.Forms.FlatStyle.System;
						this.lAuthor.Location = new System.Drawing.Point(0, 48);
						this.lAuthor.Name = "lAuthor";
						this.lAuthor.Size = new System.Drawing.Size(80, 23);
						this.lAuthor.TabIndex = 2;
						// 
						// lKeywords
						// 
						this.lKeywords.FlatStyle = System.Windows.Forms.FlatStyle.System;
						this.lKeywords.Location = new System.Drawing.Point(0, 72);
						this.lKeywords.Name = "lKeywords";
						this.lKeywords.Size = new System.Drawing.Size(80, 23);
						this.lKeywords.TabIndex = 3;
						// 
						// lComment
						// 
						this.lComment.FlatStyle = System.Windows.Forms.FlatStyle.System;
						this.lComment.Location = new System.Drawing.Point(0, 96);
						this.lComment.Name = "lComment";
						this.lComment.Size = new System.Drawing.Size(80, 23);
						this.lComment.TabIndex = 4;
						// 
						// tbTitle
						// 
						this.tbTitle.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
						this.tbTitle.Location = new System.Drawing.Point(80, 0);
						this.tbTitle.Name = "tbTitle";
						this.tbTitle.Size = new System.Drawing.Size(216, 20);
						this.tbTitle.TabIndex = 5;
						this.tbTitle.Text = "";
						// 
						// tbSubject
						// 
						this.tbSubject.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
						this.tbSubject.Location = new System.Drawing.Point(80, 24);
						this.tbSubject.Name = "tbSubject";
						this.tbSubject.Size = new System.Drawing.Size(216, 20);
						this.tbSubject.TabIndex = 6;
						this.tbSubject.Text = "";
						// 
						// tbAuthor
						// 
						this.tbAuthor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
						this.tbAuthor.Location = new System.Drawing.Point(80, 48);
						this.tbAuthor.Name = "tbAuthor";
						this.tbAuthor.Size = new System.Drawing.Size(216, 20);
						this.tbAuthor.TabIndex = 7;
						this.tbAuthor.Text = "";
						// 
						// tbKeywords
						// 
						this.tbKeywords.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
						this.tbKeywords.Location = new System.Drawing.Point(80, 72);
						this.tbKeywords.Name = "tbKeywords";
						this.tbKeywords.ReadOnly = true;
						this.tbKeywords.Size = new System.Drawing.Size(136, 20);
						this.tbKeywords.TabIndex = 8;
						this.tbKeywords.Text = "";
						// 
						// tbComment
						// 
						this.tbComment.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
								| System.Windows.Forms.AnchorStyles.Left) 
								| System.Windows.Forms.AnchorStyles.Right));
						this.tbComment.Location = new System.Drawing.Point(80, 96);
						this.tbComment.Multiline = true;
						this.tbComment.Name = "tbComment";
						this.tbComment.Size = new System.Drawing.Size(216, 28);
						this.tbComment.TabIndex = 9;
						this.tbComment.Text = "";
						// 
						// pChange
						// 
						this.pChange.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
						this.pChange.Location = new System.Drawing.Point(224, 72);
						this.pChange.Name = "pChange";
						this.pChange.Size = new System.Drawing.Size(72, 20);
						this.pChange.TabIndex = 10;
						// 
						// pSet
						// 
						this.pSet.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
						this.pSet.Location = new System.Drawing.Point(312, 8);
						this.pSet.Name = "pSet";
						this.pSet.Size = new System.Drawing.Size(74, 24);
						this.pSet.TabIndex = 11;
						// 
						// pNext
						// 
						this.pNext.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
						this.pNext.Location = new System.Drawing.Point(312, 40);
						this.pNext.Name = "pNext";
						this.pNext.Size = new System.Drawing.Size(74, 24);
						this.pNext.TabIndex = 12;
						// 
						// pClear
						// 
						this.pClear.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
						this.pClear.Location = new System.Drawing.Point(312, 72);
						this.pClear.Name = "pClear";
						this.pClear.Size = new System.Drawing.Size(74, 24);
						this.pClear.TabIndex = 13;
						// 
						// pHide
						// 
						this.pHide.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
						this.pHide.Location = new System.Drawing.Point(312, 104);
						this.pHide.Name = "pHide";
						this.pHide.Size = new System.Drawing.Size(74, 24);
						this.pHide.TabIndex = 14;
						// 
						// pNotes
						// 
						this.pNotes.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
								| System.Windows.Forms.AnchorStyles.Left) 
								| System.Windows.Forms.AnchorStyles.Right));
						this.pNotes.Controls.Add(this.pChange);
						this.pNotes.Controls.Add(this.lTitle);
						this.pNotes.Controls.Add(this.lSubject);
						this.pNotes.Controls.Add(this.lAuthor);
						this.pNotes.Controls.Add(this.lKeywords);
						this.pNotes.Controls.Add(this.lComment);
						this.pNotes.Controls.Add(this.tbTitle);
						this.pNotes.Controls.Add(this.tbSubject);
						this.pNotes.Controls.Add(this.tbAuthor);
						this.pNotes.Controls.Add(this.tbKeywords);
						this.pNotes.Controls.Add(this.tbComment);
						this.pNotes.Location = new System.Drawing.Point(8, 8);
						this.pNotes.Name = "pNotes";
						this.pNotes.Size = new System.Drawing.Size(296, 128);
						this.pNotes.TabIndex = 15;
						// 
						// NotesControl
						// 
						this.Controls.Add(this.pNotes);
						this.Controls.Add(this.pHide);
						this.Controls.Add(this.pClear);
						this.Controls.Add(this.pNext);
						this.Controls.Add(this.pSet);
						this.Name = "NotesControl";
						this.Size = new System.Drawing.Size(392, 144);
						this.pNotes.ResumeLayout(false);
						this.ResumeLayout(false);

				}
				#endregion
		}
}
