/*
 * Connects refactoring and code providers to the Refactor command and defines the editor events
 * and argument types they use. A ContentProvider with Register set joins a static registry when
 * its initialization ends, and the first one registered hooks a single shared handler to
 * EventNexus.RefactorCommand; disposing the last one unhooks it. For each registered provider, the
 * handler builds a RefactoringContext from the active text document and asks IsAvailable (language
 * check, then CheckAvailability) whether the provider applies. It then either lists the available
 * providers with their sub-menu items, or applies the one named through ApplyAt.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// IsAvailable treats every value except None and Unavailable as available, so Satisfied,
	/// Expression and Obscure all make a provider offerable. None is the default when a
	/// CheckAvailability handler sets nothing.
	/// </summary>
	public enum RefactoringAvailability
	{
		None,
		Unavailable,
		Available,
		Satisfied,
		Expression,
		Obscure
	}

	public class LanguageSupportedEventArgs : EventArgs
	{
		readonly string _LanguageID;
		bool _Handled;
		public LanguageSupportedEventArgs(string languageID)
		{
			_LanguageID = languageID;
		}
		public string LanguageID { get { return _LanguageID; } }
		/// <summary>Set by a handler that supports the language.</summary>
		public bool Handled { get { return _Handled; } set { _Handled = value; } }
	}
	public delegate void LanguageSupportedEventHandler(LanguageSupportedEventArgs ea);

	public class EditorPaintEventArgs : EventArgs
	{
		readonly TextView _TextView;
		readonly Graphics _Graphics;
		public EditorPaintEventArgs(TextView view, Graphics graphics)
		{
			_TextView = view;
			_Graphics = graphics;
		}
		public TextView TextView { get { return _TextView; } }
		public Graphics Graphics { get { return _Graphics; } }
	}
	public delegate void EditorPaintEventHandler(EditorPaintEventArgs ea);

	public class TextChangedEventArgs : EventArgs
	{
		readonly TextDocument _TextDocument;
		public TextChangedEventArgs(TextDocument document)
		{
			_TextDocument = document;
		}
		public TextDocument TextDocument { get { return _TextDocument; } }
	}
	public delegate void TextChangedEventHandler(TextChangedEventArgs ea);

	public class DocumentEventArgs : EventArgs
	{
		readonly IDocument _Document;
		public DocumentEventArgs(IDocument document)
		{
			_Document = document;
		}
		public IDocument Document { get { return _Document; } }
	}
	public delegate void DocumentEventHandler(DocumentEventArgs ea);
	public delegate void DefaultHandler();

	public partial class OptionsChangedEventArgs
	{
		/// <summary>The options pages whose settings changed.</summary>
		public IList OptionsPages { get { return _Pages; } }
	}

	public sealed partial class EventNexus
	{
		public static event EditorPaintEventHandler EditorPaintForeground;
		public static event TextChangedEventHandler TextChanged;
		public static event EventHandler SolutionParsed;

		public static void OnEditorPaintForeground(EditorPaintEventArgs ea)
		{
			EditorPaintEventHandler handler = EditorPaintForeground;
			if (handler != null)
				handler(ea);
		}
		public static void OnTextChanged(TextChangedEventArgs ea)
		{
			TextChangedEventHandler handler = TextChanged;
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Raised with a null sender and EventArgs.Empty, so handlers cannot learn from either
		/// which solution was parsed.
		/// </summary>
		public static void OnSolutionParsed()
		{
			EventHandler handler = SolutionParsed;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
	}

	/// <summary>A component a plug-in drops on itself to hook into the IDE.</summary>
	public partial class PlugInExtension : Component, ISupportInitialize
	{
		string _Description = String.Empty;
		bool _Register;

		public PlugInExtension()
		{
		}

		public string Description { get { return _Description; } set { _Description = value; } }
		/// <summary>Whether the extension offers itself to the IDE (registered when initialized).</summary>
		public bool Register { get { return _Register; } set { _Register = value; } }
		/// <summary>
		/// Does nothing; EndInit is virtual so that subclasses act only after designer
		/// initialization has set every property, which is when ContentProvider reads Register.
		/// </summary>
		public void BeginInit()
		{
		}
		public virtual void EndInit()
		{
		}
	}

	public class ProviderBase : PlugInExtension
	{
		string _ProviderName = String.Empty;
		public string ProviderName { get { return _ProviderName; } set { _ProviderName = value; } }
		public string DisplayName { get { return _ProviderName; } }
	}

	/// <summary>
	/// A refactoring or code provider: offered by the add-in's Refactor command where its language is
	/// supported and its CheckAvailability handler finds it available; applying it raises Apply.
	/// </summary>
	public class ContentProvider : ProviderBase
	{
		/// <summary>
		/// Shared by providers of every subclass. While it is non-empty the static handler is
		/// subscribed, and the command visits providers in registration order.
		/// </summary>
		static readonly ArrayList _Registered = new ArrayList();
		string _ActionHintText = String.Empty;
		bool _AutoActivate = true;
		bool _AutoUndo;
		bool _Active;

		public ContentProvider()
		{
		}
		public ContentProvider(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}

		public string ActionHintText { get { return _ActionHintText; } set { _ActionHintText = value; } }
		public bool AutoActivate { get { return _AutoActivate; } set { _AutoActivate = value; } }
		public bool AutoUndo { get { return _AutoUndo; } set { _AutoUndo = value; } }
		public bool IsActive { get { return _Active; } }

		public event LanguageSupportedEventHandler LanguageSupported;
		public event CheckAvailabilityEventHandler CheckAvailability;
		public event ApplyRefactoringEventHandler Apply;
		public event PrepareRefactoringPreviewEventHandler PreparePreview;
		public event HideRefactoringPreviewEventHandler HidePreview;
		public event RefactoringCancelledEventHandler Cancelled;

		public override void EndInit()
		{
			base.EndInit();
			// A provider with Register false never joins, and the Contains check makes a repeated
			// EndInit harmless, so each provider appears at most once.
			if (!Register || _Registered.Contains(this))
				return;
			// Subscribing only when the count goes from 0 to 1 keeps a single copy of the static
			// handler on the event; a second copy would run every Refactor command twice.
			if (_Registered.Count == 0)
				EventNexus.RefactorCommand += new RefactorCommandEventHandler(RefactorCommand);
			_Registered.Add(this);
		}
		protected override void Dispose(bool disposing)
		{
			// Unhooks only when the last provider leaves; a freshly created delegate removes the
			// subscribed one because delegates to the same static method compare equal.
			if (_Registered.Contains(this))
			{
				_Registered.Remove(this);
				if (_Registered.Count == 0)
					EventNexus.RefactorCommand -= new RefactorCommandEventHandler(RefactorCommand);
			}
			base.Dispose(disposing);
		}

		/// <summary>The Refactor command: lists the providers available at the caret of the active
		/// document (with their sub-menu items as "Name: item"), or applies the one named ("Name",
		/// or "Name: item" for one of its sub-menu items).</summary>
		static void RefactorCommand(RefactorCommandEventArgs ea)
		{
			// With no active text document the command does nothing: Available stays empty and
			// Applied stays false.
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;
			// Iterating a copy lets a handler register or dispose providers during the loop
			// without breaking the enumeration.
			foreach (ContentProvider provider in (ArrayList)_Registered.Clone())
			{
				// Once Applied is true, the loop visits no further providers, so at most one
				// provider applies per command.
				if (ea.Applied)
					return;
				string item = null;
				// A null or empty Name means listing mode, in which every provider is checked.
				// Otherwise providers whose name does not match are skipped, and item receives any
				// caption given after the colon.
				if (!String.IsNullOrEmpty(ea.Name) && !provider.IsNamed(ea.Name, out item))
					continue;
				RefactoringContext context = new RefactoringContext(document);
				CheckAvailabilityEventArgs check;
				if (!provider.IsAvailable(context, out check))
					continue;
				// Listing mode: for a provider named Rename with sub-menu items Local and Field,
				// Available gains "Rename", "Rename: Local" and "Rename: Field", and the loop goes
				// on to the next provider.
				if (String.IsNullOrEmpty(ea.Name))
				{
					ea.Available.Add(provider.ProviderName);
					foreach (SubMenuItem subItem in check.SubMenuItems)
						ea.Available.Add(provider.ProviderName + ": " + subItem.Caption);
					continue;
				}
				// Asked for by name alone, the provider applies with its first sub-menu item, or
				// with none if it offers none.
				SubMenuItem selected = check.SubMenuItems.Count > 0 ? (SubMenuItem)check.SubMenuItems[0] : null;
				if (item != null)
				{
					selected = null;
					// Captions are compared case-sensitively, unlike the provider name. The loop
					// does not stop at a match, so among duplicate captions the last is chosen; if
					// none matches, the next provider is tried.
					foreach (SubMenuItem subItem in check.SubMenuItems)
						if (subItem.Caption == item)
							selected = subItem;
					if (selected == null)
						continue;
				}
				provider.ApplyAt(context, selected);
				ea.Applied = true;
			}
		}
		bool IsNamed(string name, out string item)
		{
			item = null;
			// Whole-name match, ignoring case; item stays null.
			if (String.Compare(name, ProviderName, StringComparison.OrdinalIgnoreCase) == 0)
				return true;
			// Otherwise the name must be the provider name, ignoring case, followed directly by a
			// colon; the length test keeps the index in range. With ProviderName Rename, "rename:
			// Local" gives item Local, while "Renamed" and "Rename Local" give false. "Rename:"
			// gives an empty item, which matches only an empty caption.
			if (name.Length <= ProviderName.Length || name[ProviderName.Length] != ':' || String.Compare(name, 0, ProviderName, 0, ProviderName.Length, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			item = name.Substring(ProviderName.Length + 1).Trim();
			return true;
		}

		/// <summary>Whether the provider supports the language: with no handler it does.</summary>
		public bool IsLanguageSupported(string languageID)
		{
			// With no handler every language is accepted. Otherwise all handlers share one
			// argument object, so the result is whatever Handled holds after the last one, and a
			// later handler can overwrite an earlier one's answer.
			if (LanguageSupported == null)
				return true;
			LanguageSupportedEventArgs ea = new LanguageSupportedEventArgs(languageID);
			LanguageSupported(ea);
			return ea.Handled;
		}
		public bool IsAvailable(RefactoringContext context, out CheckAvailabilityEventArgs ea)
		{
			// ea is always assigned, even on a false result. For an unsupported language,
			// CheckAvailability is never raised.
			ea = new CheckAvailabilityEventArgs(context);
			if (!IsLanguageSupported(context.ActiveLanguage) || CheckAvailability == null)
				return false;
			CheckAvailability(this, ea);
			// && binds tighter than ||, so the provider is available if the handler set Available,
			// or set Availability to anything other than None or Unavailable. A handler that sets
			// neither leaves it unavailable.
			return ea.Available || ea.Availability != RefactoringAvailability.None && ea.Availability != RefactoringAvailability.Unavailable;
		}
		/// <summary>Applies the provider (with the sub-menu item chosen, if it offers some) in a
		/// compound action when AutoUndo is set.</summary>
		public void ApplyAt(RefactoringContext context, SubMenuItem item)
		{
			ApplyRefactoringEventArgs ea = new ApplyRefactoringEventArgs(context, item);
			// The compound action is opened before the try, so if creating it fails nothing is
			// activated or closed. Once it is created, the finally closes it even when an Apply
			// handler throws.
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction action = AutoUndo ? SolriNex.TextBuffers.NewMultiFileCompoundAction(ProviderName) : null;
			try
			{
				// IsActive is true only while the Apply handlers run, and the finally resets it
				// even on an exception.
				if (_AutoActivate)
					Activate();
				if (Apply != null)
					Apply(this, ea);
			}
			finally
			{
				if (_AutoActivate)
					Deactivate();
				if (action != null)
					action.Close();
			}
		}
		public void Activate()
		{
			_Active = true;
		}
		public void Deactivate()
		{
			_Active = false;
		}
		/// <summary>Tells the Cancelled handlers that the refactoring was given up.</summary>
		public void Cancel()
		{
			if (Cancelled != null)
				Cancelled(this, new RefactoringCancelledEventArgs());
		}
		public void ShowPreview(RefactoringContext context)
		{
			if (PreparePreview != null)
				PreparePreview(this, new PrepareRefactoringPreviewEventArgs(context));
		}
		public void ClearPreview(RefactoringContext context)
		{
			if (HidePreview != null)
				HidePreview(this, new HideRefactoringPreviewEventArgs(context));
		}
	}

	/// <summary>A code provider.</summary>
	public class CodeProvider : ContentProvider
	{
		public CodeProvider(IContainer container) : base(container)
		{
		}
	}
}

namespace DevExpress.Refactor.Core
{
	using DevExpress.SolriNex.Core;

	/// <summary>Where a refactoring is asked for: the active document, its view, the caret, the
	/// element at the caret and the elements the selection holds whole.</summary>
	public class RefactoringContext
	{
		readonly TextDocument _Document;
		readonly SourcePoint _Caret;
		readonly LanguageElement _Element;
		readonly LanguageElement[] _SelectedNodes;

		/// <summary>
		/// Caret, element and selected elements are captured once here and go stale if the document
		/// changes later, whereas TextView and ActiveLanguage are read from the document on each
		/// access. document must not be null.
		/// </summary>
		public RefactoringContext(TextDocument document)
		{
			_Document = document;
			_Caret = document.Caret;
			SourceFile file = document.FileNode;
			_Element = SourceServices.ElementAt(file, _Caret);
			_SelectedNodes = SourceServices.ElementsIn(file, document.SelectionRange);
		}
		public TextDocument TextDocument { get { return _Document; } }
		public TextView TextView { get { return _Document.ActiveView; } }
		public SourcePoint Caret { get { return _Caret; } }
		public LanguageElement Element { get { return _Element; } }
		public LanguageElement[] SelectedNodes { get { return _SelectedNodes; } }
		public string ActiveLanguage { get { return _Document.Language; } }
	}

	public class RefactoringEventArgsBase : EventArgs
	{
		readonly RefactoringContext _Context;
		public RefactoringEventArgsBase(RefactoringContext context)
		{
			_Context = context;
		}
		public LanguageElement Element { get { return _Context.Element; } }
		/// <summary>
		/// Returns the same element as Element.
		/// </summary>
		public LanguageElement CodeActive { get { return _Context.Element; } }
		public TextView TextView { get { return _Context.TextView; } }
		public TextDocument TextDocument { get { return _Context.TextDocument; } }
		public LanguageElement[] SelectedNodes { get { return _Context.SelectedNodes; } }
		public string ActiveLanguage { get { return _Context.ActiveLanguage; } }
		public SourcePoint Caret { get { return _Context.Caret; } }
	}

	public class SubMenuItem
	{
		readonly string _Caption;
		public SubMenuItem(string caption)
		{
			_Caption = caption;
		}
		public string Caption { get { return _Caption; } }
	}

	public class CheckContentAvailabilityEventArgs : RefactoringEventArgsBase
	{
		bool _Available;
		/// <summary>
		/// Holds items in the order handlers add them; RefactorCommand lists them in that order and
		/// uses the first as the default when applying.
		/// </summary>
		readonly ArrayList _SubMenuItems = new ArrayList();
		public CheckContentAvailabilityEventArgs(RefactoringContext context) : base(context)
		{
		}
		public bool Available { get { return _Available; } set { _Available = value; } }
		public void AddSubMenuItem(string caption)
		{
			_SubMenuItems.Add(new SubMenuItem(caption));
		}
		public IList SubMenuItems { get { return _SubMenuItems; } }
	}
	public class CheckAvailabilityEventArgs : CheckContentAvailabilityEventArgs
	{
		RefactoringAvailability _Availability;
		public CheckAvailabilityEventArgs(RefactoringContext context) : base(context)
		{
		}
		public RefactoringAvailability Availability { get { return _Availability; } set { _Availability = value; } }
	}
	public class ApplyContentEventArgs : RefactoringEventArgsBase
	{
		readonly SubMenuItem _SelectedSubMenuItem;
		public ApplyContentEventArgs(RefactoringContext context, SubMenuItem item) : base(context)
		{
			_SelectedSubMenuItem = item;
		}
		public SubMenuItem SelectedSubMenuItem { get { return _SelectedSubMenuItem; } }
	}
	public class ApplyRefactoringEventArgs : ApplyContentEventArgs
	{
		public ApplyRefactoringEventArgs(RefactoringContext context, SubMenuItem item) : base(context, item)
		{
		}
	}
	public class RefactoringPreviewEventArgs : RefactoringEventArgsBase
	{
		public RefactoringPreviewEventArgs(RefactoringContext context) : base(context)
		{
		}
	}
	public class PrepareContentPreviewEventArgs : RefactoringPreviewEventArgs
	{
		public PrepareContentPreviewEventArgs(RefactoringContext context) : base(context)
		{
		}
	}
	public class PrepareRefactoringPreviewEventArgs : PrepareContentPreviewEventArgs
	{
		public PrepareRefactoringPreviewEventArgs(RefactoringContext context) : base(context)
		{
		}
	}
	public class HideContentPreviewEventArgs : RefactoringPreviewEventArgs
	{
		public HideContentPreviewEventArgs(RefactoringContext context) : base(context)
		{
		}
	}
	public class HideRefactoringPreviewEventArgs : HideContentPreviewEventArgs
	{
		public HideRefactoringPreviewEventArgs(RefactoringContext context) : base(context)
		{
		}
	}
	public class RefactoringCancelledEventArgs : EventArgs
	{
	}
	public delegate void CheckAvailabilityEventHandler(object sender, CheckAvailabilityEventArgs ea);
	public delegate void ApplyRefactoringEventHandler(object sender, ApplyRefactoringEventArgs ea);
	public delegate void PrepareRefactoringPreviewEventHandler(object sender, PrepareRefactoringPreviewEventArgs ea);
	public delegate void HideRefactoringPreviewEventHandler(object sender, HideRefactoringPreviewEventArgs ea);
	public delegate void RefactoringCancelledEventHandler(object sender, RefactoringCancelledEventArgs ea);
}
