/*
 * Holds nine tri-state spell-check options, each stored as a DefaultBoolean that starts at
 * Default, and raises OptionChanged whenever a setter actually changes a value. The Is* methods
 * turn the tri-state into a bool. Most of them treat Default as on, so only an explicit False
 * disables the option. IgnoreRepeatedWords and IgnoreMarkupTags do the opposite: only an explicit
 * True enables them. The ShouldSerialize* methods report which options differ from Default, and
 * ShouldSerialize combines them. CombineOptions overlays another instance's explicit values onto
 * this one, while Assign copies every value as it is.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.Utils;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show this options object as an expandable
	/// node with its properties listed beneath it.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class OptionsSpellingBase
	{
		public OptionsSpellingBase()
		{ }
		/// <summary>
		/// Every option starts at Default, so a new instance resolves through the Is* fallbacks and
		/// has nothing to serialize.
		/// </summary>
		DefaultBoolean ignoreWordsWithNumbers = DefaultBoolean.Default;
		DefaultBoolean ignoreUpperCaseWords = DefaultBoolean.Default;
		DefaultBoolean ignoreMixedCaseWords = DefaultBoolean.Default;
		DefaultBoolean ignoreEmails = DefaultBoolean.Default;
		DefaultBoolean ignoreUrls = DefaultBoolean.Default;
		DefaultBoolean ignoreRepeatedWords = DefaultBoolean.Default;
		DefaultBoolean checkSelectedTextFirst = DefaultBoolean.Default;
		DefaultBoolean checkFromCursorPos = DefaultBoolean.Default;
		DefaultBoolean ignoreTagContent = DefaultBoolean.Default;
		/// <summary>
		/// Backing delegate for OptionChanged, managed by the explicit add and remove accessors
		/// further down.
		/// </summary>
		EventHandler optionChanged;

		[
		DefaultValue(DefaultBoolean.Default),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,IgnoreWordsWithNumbers"),
		XtraSerializableProperty()
		]
		public DefaultBoolean IgnoreWordsWithNumbers
		{
			get { return ignoreWordsWithNumbers; }
			set
			{
				// This equality guard means writing the current value again raises no event, so
				// Assign and CombineOptions notify only for options that really change.
				if (ignoreWordsWithNumbers != value)
				{
					ignoreWordsWithNumbers = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Default and True both return true; only an explicit False turns this check off.
		/// </summary>
		protected internal virtual bool IsIgnoreWordsWithNumbers()
		{
			if (IgnoreWordsWithNumbers == DefaultBoolean.False)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true only for a non-Default value, which agrees with the DefaultValue attribute
		/// so that only explicit choices get persisted.
		/// </summary>
		protected internal bool ShouldSerializeIgnoreWordsWithNumbers()
		{
			return IgnoreWordsWithNumbers != DefaultBoolean.Default;
		}

		[
		XtraSerializableProperty(),
		DefaultValue(DefaultBoolean.Default),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,IgnoreUpperCaseWords")
		]
		public DefaultBoolean IgnoreUpperCaseWords
		{
			get { return ignoreUpperCaseWords; }
			set
			{
				if (ignoreUpperCaseWords != value)
				{
					ignoreUpperCaseWords = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		protected internal virtual bool IsIgnoreUpperCaseWords()
		{
			if (IgnoreUpperCaseWords == DefaultBoolean.False)
			{
				return false;
			}

			return true;
		}

		protected internal bool ShouldSerializeIgnoreUpperCaseWords()
		{
			return IgnoreUpperCaseWords != DefaultBoolean.Default;
		}

		[
		XtraSerializableProperty(),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,IgnoreMixedCaseWords"),
		DefaultValue(DefaultBoolean.Default)
		]
		public DefaultBoolean IgnoreMixedCaseWords
		{
			get { return ignoreMixedCaseWords; }
			set
			{
				if (ignoreMixedCaseWords != value)
				{
					ignoreMixedCaseWords = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		protected internal bool ShouldSerializeIgnoreMixedCaseWords()
		{
			return IgnoreMixedCaseWords != DefaultBoolean.Default;
		}
		protected internal virtual bool IsIgnoreMixedCaseWords()
		{
			if (IgnoreMixedCaseWords == DefaultBoolean.False)
			{
				return false;
			}

			return true;
		}

		[
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,IgnoreEmails"),
		DefaultValue(DefaultBoolean.Default),
		XtraSerializableProperty()
		]
		public DefaultBoolean IgnoreEmails
		{
			get { return ignoreEmails; }
			set
			{
				if (ignoreEmails != value)
				{
					ignoreEmails = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		protected internal bool ShouldSerializeIgnoreEmails()
		{
			return IgnoreEmails != DefaultBoolean.Default;
		}

		protected internal virtual bool IsIgnoreEmails()
		{
			if (IgnoreEmails == DefaultBoolean.False)
			{
				return false;
			}

			return true;
		}

		[
		XtraSerializableProperty(),
		DefaultValue(DefaultBoolean.Default),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,IgnoreUrls")
		]
		public DefaultBoolean IgnoreUrls
		{
			get { return ignoreUrls; }
			set
			{
				if (ignoreUrls != value)
				{
					ignoreUrls = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		protected internal bool ShouldSerializeIgnoreUrls()
		{
			return IgnoreUrls != DefaultBoolean.Default;
		}

		protected internal virtual bool IsIgnoreUrls()
		{
			if (IgnoreUrls == DefaultBoolean.False)
			{
				return false;
			}

			return true;
		}

		[
		XtraSerializableProperty(),
		DefaultValue(DefaultBoolean.Default),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,IgnoreRepeatedWords")
		]
		public DefaultBoolean IgnoreRepeatedWords
		{
			get { return ignoreRepeatedWords; }
			set
			{
				// The comparison goes through the property getter, which returns the same field,
				// so the behaviour matches the other setters.
				if (IgnoreRepeatedWords != value)
				{
					ignoreRepeatedWords = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		protected internal bool ShouldSerializeIgnoreRepeatedWords()
		{
			return IgnoreRepeatedWords != DefaultBoolean.Default;
		}
		/// <summary>
		/// Unlike most options, Default resolves to false here: repeated words are ignored only
		/// when this is explicitly True.
		/// </summary>
		protected internal virtual bool IsIgnoreRepeatedWords()
		{
			if (IgnoreRepeatedWords == DefaultBoolean.True)
			{
				return true;
			}

			return false;
		}

		[
		XtraSerializableProperty(),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,CheckSelectedTextFirst"),
		DefaultValue(DefaultBoolean.Default)
		]
		public DefaultBoolean CheckSelectedTextFirst
		{
			get { return checkSelectedTextFirst; }
			set
			{
				if (CheckSelectedTextFirst != value)
				{
					checkSelectedTextFirst = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		protected internal bool ShouldSerializeCheckSelectedTextFirst()
		{
			return CheckSelectedTextFirst != DefaultBoolean.Default;
		}

		protected internal virtual bool IsCheckSelectedTextFirst()
		{
			if (CheckSelectedTextFirst == DefaultBoolean.False)
			{
				return false;
			}

			return true;
		}

		[
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase,CheckFromCursorPos"),
		XtraSerializableProperty(),
		DefaultValue(DefaultBoolean.Default)
		]
		public DefaultBoolean CheckFromCursorPos
		{
			get { return checkFromCursorPos; }
			set
			{
				if (CheckFromCursorPos != value)
				{
					checkFromCursorPos = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}

		protected internal bool ShouldSerializeCheckFromCursorPos()
		{
			return CheckFromCursorPos != DefaultBoolean.Default;
		}

		protected internal virtual bool IsCheckFromCursorPos()
		{
			if (CheckFromCursorPos == DefaultBoolean.False)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Hidden from the property grid and from IntelliSense, yet still marked for serialization.
		/// Its backing field is ignoreTagContent.
		/// </summary>
		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DefaultValue(DefaultBoolean.Default),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.OptionsSpellingBase, IgnoreTagContent"),
		XtraSerializableProperty()
		]
		public DefaultBoolean IgnoreMarkupTags
		{
			get { return ignoreTagContent; }
			set
			{
				if (IgnoreMarkupTags != value)
				{
					ignoreTagContent = value;
					RaiseOptionsChangedHandler(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Reports whether IgnoreMarkupTags holds a non-Default value; ShouldSerialize below calls
		/// it under this name.
		/// </summary>
		protected internal bool ShouldSerializeIgnoreTagContent()
		{
			return IgnoreMarkupTags != DefaultBoolean.Default;
		}
		/// <summary>
		/// Default resolves to false, so markup tag content is ignored only when the option is
		/// explicitly True.
		/// </summary>
		protected internal virtual bool IsIgnoreMarkupTags()
		{
			if (IgnoreMarkupTags == DefaultBoolean.True)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True as soon as any one of the nine options holds an explicit value; the || chain stops
		/// at the first non-Default option.
		/// </summary>
		protected internal virtual bool ShouldSerialize()
		{
			return ShouldSerializeIgnoreWordsWithNumbers() || ShouldSerializeIgnoreUpperCaseWords() ||
				ShouldSerializeIgnoreEmails() || ShouldSerializeIgnoreUrls() || ShouldSerializeIgnoreRepeatedWords() ||
				ShouldSerializeIgnoreMixedCaseWords() || ShouldSerializeCheckFromCursorPos() ||
				ShouldSerializeCheckSelectedTextFirst() || ShouldSerializeIgnoreTagContent();
		}

		[Browsable(false)]
		public event EventHandler OptionChanged
		{
			// Delegate.Combine and Delegate.Remove behave like += and -=; removing a handler that
			// was never added leaves the list as it is.
			add { optionChanged = (EventHandler)Delegate.Combine(optionChanged, value); }
			remove { optionChanged = (EventHandler)Delegate.Remove(optionChanged, value); }
		}

		/// <summary>
		/// The null check covers the case of no subscribers. Handlers run synchronously inside the
		/// setter that changed the value.
		/// </summary>
		protected virtual void RaiseOptionsChangedHandler(EventArgs e)
		{
			if (optionChanged != null)
				optionChanged(this, e);
		}
		/// <summary>
		/// For each option, an explicit value in controlOptions wins and Default keeps this
		/// instance's own value. For example, if this IgnoreEmails is False, a Default in
		/// controlOptions leaves it False, while True in controlOptions sets it to True. Each
		/// assignment goes through the setter, so OptionChanged fires once for every option that
		/// changes. A null argument throws NullReferenceException.
		/// </summary>
		public virtual void CombineOptions(OptionsSpellingBase controlOptions)
		{
			CheckSelectedTextFirst = (controlOptions.CheckSelectedTextFirst == DefaultBoolean.Default) ? CheckSelectedTextFirst : controlOptions.CheckSelectedTextFirst;
			CheckFromCursorPos = (controlOptions.CheckFromCursorPos == DefaultBoolean.Default) ? CheckFromCursorPos : controlOptions.CheckFromCursorPos;
			IgnoreEmails = (controlOptions.IgnoreEmails == DefaultBoolean.Default) ? IgnoreEmails : controlOptions.IgnoreEmails;
			IgnoreMixedCaseWords = (controlOptions.IgnoreMixedCaseWords == DefaultBoolean.Default) ? IgnoreMixedCaseWords : controlOptions.IgnoreMixedCaseWords;
			IgnoreRepeatedWords = (controlOptions.IgnoreRepeatedWords == DefaultBoolean.Default) ? IgnoreRepeatedWords : controlOptions.IgnoreRepeatedWords;
			IgnoreUpperCaseWords = (controlOptions.IgnoreUpperCaseWords == DefaultBoolean.Default) ? IgnoreUpperCaseWords : controlOptions.IgnoreUpperCaseWords;
			IgnoreUrls = (controlOptions.IgnoreUrls == DefaultBoolean.Default) ? IgnoreUrls : controlOptions.IgnoreUrls;
			IgnoreWordsWithNumbers = (controlOptions.IgnoreWordsWithNumbers == DefaultBoolean.Default) ? IgnoreWordsWithNumbers : controlOptions.IgnoreWordsWithNumbers;
			IgnoreMarkupTags = (controlOptions.IgnoreMarkupTags == DefaultBoolean.Default) ? IgnoreMarkupTags : controlOptions.IgnoreMarkupTags;
		}
		/// <summary>
		/// Unlike CombineOptions, this copies Default values too, so afterwards all nine options
		/// match the source. It raises one event per option that changed, and the source's
		/// OptionChanged subscribers are not copied.
		/// </summary>
		public virtual void Assign(OptionsSpellingBase source)
		{
			CheckSelectedTextFirst = source.CheckSelectedTextFirst;
			CheckFromCursorPos = source.CheckFromCursorPos;
			IgnoreEmails = source.IgnoreEmails;
			IgnoreMixedCaseWords = source.IgnoreMixedCaseWords;
			IgnoreRepeatedWords = source.IgnoreRepeatedWords;
			IgnoreUpperCaseWords = source.IgnoreUpperCaseWords;
			IgnoreUrls = source.IgnoreUrls;
			IgnoreWordsWithNumbers = source.IgnoreWordsWithNumbers;
			IgnoreMarkupTags = source.IgnoreMarkupTags;
		}
	}
}
