/*
 * Builds chained comparers that sort objects by a SortingCollection, and provides a binary search
 * for an insertion point in a list sorted by such a comparer. Each sort column becomes one
 * comparer that evaluates its property expression on both objects. On a tie it defers to the
 * comparer of the next column, ending in a comparer that always reports equality. Strings use
 * current-culture comparison, optionally case-insensitive. Any other IComparable type uses
 * DefaultComparer, and any type that is not IComparable throws.
 */
using System;
using System.Collections;
using System.Globalization;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	class XPCollectionCompare {
		public static IComparer CreateComparer(SortingCollection sortColumns, bool caseSensitive, EvaluatorContextDescriptor props, ICriteriaTypeResolver resolver) {
			IComparer cmp = new DummyComparer();
			// The columns are wrapped from last to first, so the first column ends up outermost.
			// With [A ascending, B descending], A is compared first, ties fall to B, and ties on
			// both end at DummyComparer.
			for(int i = sortColumns.Count; i-- > 0;) {
				SortProperty sp = sortColumns[i];
				ExpressionEvaluator pd = new ExpressionEvaluator(props, sp.Property);
				if(pd == null) {
					throw new DevExpress.ZenmeRix.Controls.Data.Filtering.Exceptions.InvalidPropertyPathException(Res.GetString("MetaData_IncorrectPath", "?", sp.PropertyName));
				}
				Type type = resolver.Resolve(sp.Property);
				Type underlying;
				// Nullable value types are reduced to their underlying type, so an int? column is
				// compared like int.
				if((underlying = Nullable.GetUnderlyingType(type)) != null) {
					type = underlying;
				}
				if(typeof(string) == type) {
					if(!caseSensitive) {
						cmp = new StringInSensitiveComparer(pd, cmp, sp.Direction);
					} else {
						cmp = new StringComparer(pd, cmp, sp.Direction);
					}
				} else if(typeof(IComparable).IsAssignableFrom(type)) {
					cmp = new DefaultComparer(pd, cmp, sp.Direction);
				}
				else
					throw new InvalidOperationException("Can't resolve comparer for '" + sp.PropertyName + "' property of '" + type.FullName + "' type");
			}
			return cmp;
		}
		/// <summary>
		/// Terminates the chain: objects equal on every column compare as 0.
		/// </summary>
		class DummyComparer : IComparer {
			public int Compare(object a, object b) {
				return 0;
			}
		}
		abstract class BaseComparer : IComparer {
			ExpressionEvaluator pd;
			IComparer next;
			SortingDirection dir;
			protected abstract int Compare(object a, object b);
			public BaseComparer(ExpressionEvaluator pd, IComparer next, SortingDirection dir) {
				this.pd = pd;
				this.next = next;
				this.dir = dir;
			}
			/// <summary>
			/// The direction is applied only to this column's own result. The result from the next
			/// comparer is returned as is, because that comparer has already applied its own
			/// direction.
			/// </summary>
			int IComparer.Compare(object a, object b) {
				int cmpRes = Compare(pd.Evaluate(a), pd.Evaluate(b));
				if(cmpRes == 0) {
					return next.Compare(a, b);
				} else {
					if(dir == SortingDirection.Ascending) {
						return cmpRes;
					} else {
						return -cmpRes;
					}
				}
			}
		}
		sealed class DefaultComparer : BaseComparer {
			public DefaultComparer(ExpressionEvaluator pd, IComparer next, SortingDirection dir) : base(pd, next, dir) { }
			protected override int Compare(object a, object b) {
				return global::DevExpress.ZenmeRix.Controls.Xpo.Helpers.DefaultComparer.Compare(a, b);
			}
		}
		sealed class StringInSensitiveComparer : BaseComparer {
			CompareInfo info;
			public StringInSensitiveComparer(ExpressionEvaluator pd, IComparer next, SortingDirection dir) : base(pd, next, dir) { info = CultureInfo.CurrentCulture.CompareInfo; }
			protected override int Compare(object a, object b) {
				return info.Compare((string)a, (string)b, CompareOptions.IgnoreCase);
			}
		}
		sealed class StringComparer : BaseComparer {
			CompareInfo info;
			public StringComparer(ExpressionEvaluator pd, IComparer next, SortingDirection dir) : base(pd, next, dir) { info = CultureInfo.CurrentCulture.CompareInfo; }
			protected override int Compare(object a, object b) {
				return info.Compare((string)a, (string)b, CompareOptions.None);
			}
		}
		/// <summary>
		/// Binary search over a list already sorted by cmp. It returns the position of an equal
		/// element if one is hit, otherwise the index where obj should be inserted. Example: for
		/// [1,3,5,7] and 4, the probes at 2, 1 and 1 move min to 1 and then to 2, and it returns 2.
		/// </summary>
		public static int GetPos(IComparer cmp, object obj, IList objects) {
			int min = 0;
			int rangeLen = objects.Count;
			while(rangeLen > 0) {
				// The odd leftover of the halved range is kept so that moving past the probe skips
				// the whole lower half.
				int additional = rangeLen & 1;
				rangeLen >>= 1;
				int res = cmp.Compare(objects[min + rangeLen], obj);
				if(res < 0) {
					min = min + rangeLen + additional;
				} else if(res == 0) {
					return min + rangeLen;
				}
			}
			return min;
		}
	}
}
