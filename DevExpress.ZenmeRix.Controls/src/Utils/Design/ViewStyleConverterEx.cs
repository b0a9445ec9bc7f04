/*
 * Serves designer code generation for view styles. ConvertTo turns a ViewStyleEx into an
 * InstanceDescriptor, choosing one of four constructor signatures by whether Options and Font
 * differ from their defaults, so default values are left out of generated code. The serializer
 * writes a style table entry by entry as AddReplace calls and lets the table decide, per style,
 * whether it is written.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Serializers;

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	public class ViewStyleTypeConverterEx : ViewStyleTypeConverter {
		/// <summary>
		/// Parallel to ctorsFlag: row i is the constructor signature used when the computed flags
		/// equal ctorsFlag[i]; both are filled by the static constructor.
		/// </summary>
		static Type[][] ctors;
		static PersistFlags[] ctorsFlag;
		public override object ConvertTo(ITypeDescriptorContext context, 
			CultureInfo culture, object value, Type destinationType) {
			if(destinationType == null) { throw new ArgumentNullException("destinationType"); }
			if(destinationType == typeof(InstanceDescriptor) && value is ViewStyleEx){
				ViewStyleEx style = (ViewStyleEx)value;
				return GetInstanceDescriptor(style);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		static InstanceDescriptor GetInstanceDescriptor(ViewStyleEx style) {
			ConstructorInfo info = null;
			// Starts with both omit bits set and clears each one whose property is non-default.
			// Example: custom Options with default Font gives 3 & ~1 = 2 (MinusFont), index 1.
			// When both are custom, flags is 0, which matches no entry, so the last signature is
			// used.
			PersistFlags flags = PersistFlags.MinusFontOptions;
			if(style.Options != ViewStyle.DefaultStyleOptions) flags &= ~PersistFlags.MinusOptions;
			if(style.Font != ViewStyle.DefaultFont) flags &= ~PersistFlags.MinusFont;
			int index = -1;
			for(int i = 0; i < ctorsFlag.Length; i ++) {
				if(ctorsFlag[i] == flags) {
					index = i;
					break;
				}
			}
			if(index == -1) index = ctorsFlag.Length - 1;
			// Looked up on the runtime type; if that type lacks the signature, null is returned
			// and ConvertTo returns null.
			info = style.GetType().GetConstructor(ctors[index]);
			if(info == null) return null;
			object[] data = null;
			// Each data array must match the parameter order and count of ctors[index]; the
			// literal false fills the same bool slot in all four.
			switch(index) {
				case 0 :
					data = new object[]{ style.StyleName, style.StyleCreator, style.ParentStyleName, style.DrawEndEllipsis, 
										   style.WordWrap, false, 
										   style.HAlignment, style.VAlignment, style.Image, 
										   style.BackColor, style.ForeColor, style.BackColor2, style.GradientMode 
									   };
					break;
				case 1 :
					data = new object[]{ style.StyleName, style.StyleCreator, style.ParentStyleName, 
										   style.Options, style.DrawEndEllipsis, 
										   style.WordWrap, 
										   false, 
										   style.HAlignment, style.VAlignment, style.Image, 
										   style.BackColor, style.ForeColor, style.BackColor2, style.GradientMode 
									   };
					break;
				case 2 :
					data = new object[]{ style.StyleName, style.StyleCreator, style.Font, style.ParentStyleName, 
										   style.DrawEndEllipsis, 
										   style.WordWrap, false, 
										   style.HAlignment, style.VAlignment, style.Image, 
										   style.BackColor, style.ForeColor, style.BackColor2, style.GradientMode 
									   };
					break;
				default :
					data = new object[]{ style.StyleName, style.StyleCreator, 
										   style.Font, style.ParentStyleName, 
										   style.Options, style.DrawEndEllipsis, 
										   style.WordWrap, 
										   false, 
										   style.HAlignment, style.VAlignment, style.Image, 
										   style.BackColor, style.ForeColor, style.BackColor2, style.GradientMode 
									   };
					break;
			}
			return new InstanceDescriptor(info, data);
		}
		[Flags]
		enum PersistFlags {
			MinusFontOptions = 3,
			MinusOptions = 1,
			MinusFont = 2,
			All = 7
		}
		static ViewStyleTypeConverterEx () {
			ctors = new Type[][] { 
									 new Type[] { typeof(string), typeof(string), typeof(string), typeof(bool), 
													typeof(bool), typeof(bool), 
													typeof(HorzAlignment), typeof(VertAlignment), typeof(Image), 
													typeof(Color), typeof(Color), typeof(Color), typeof(LinearGradientMode) 
												},
									 new Type[] { typeof(string), typeof(string), typeof(string), typeof(StyleOptions), typeof(bool), 
													typeof(bool), 
													typeof(bool), 
													typeof(HorzAlignment), typeof(VertAlignment), typeof(Image), 
													typeof(Color), typeof(Color), typeof(Color), typeof(LinearGradientMode) 
												},
									 new Type[] { typeof(string), typeof(string), typeof(Font), typeof(string), 
													typeof(bool), 
													typeof(bool), typeof(bool), 
													typeof(HorzAlignment), typeof(VertAlignment), typeof(Image), 
													typeof(Color), typeof(Color), typeof(Color), typeof(LinearGradientMode) 
												},
									 new Type[] { typeof(string), typeof(string), 
													typeof(Font), typeof(string), 
													typeof(StyleOptions), typeof(bool), 
													typeof(bool), 
													typeof(bool), 
													typeof(HorzAlignment), typeof(VertAlignment), typeof(Image), 
													typeof(Color), typeof(Color), typeof(Color), typeof(LinearGradientMode) 
												}
			};
			// This order must match the rows of ctors and the cases of the switch.
			ctorsFlag = new PersistFlags[] { PersistFlags.MinusFontOptions, PersistFlags.MinusFont, PersistFlags.MinusOptions, PersistFlags.All };
		}
	} 
	public sealed class ViewStyleCodeDomSerializer : HashCodeDomSerializer {
		/// <summary>
		/// A value that is not a ViewStyleHashtable has every entry written; otherwise the table
		/// decides per style.
		/// </summary>
		protected override bool IsNeedSerializeEntry(object value, DictionaryEntry entry) {
			ViewStyleHashtable styles = value as ViewStyleHashtable;
			if(styles == null) return true;
			return styles.RaiseIsNeedSerializeStyle(entry.Value as ViewStyle);
		}
		protected override string AddMethodName { get { return "AddReplace"; } }
	}
}
