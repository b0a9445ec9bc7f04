/*
 * Wraps an array of result collections, replaceable through the Results property.
 */
using System.Collections;
namespace DevExpress.ZenmeRix.Controls.Xpo {
	public class ObjectsQueryResult {
		ICollection[] results;
		public ICollection[] Results {
			get {
				return results;
			}
			set {
				results = value;
			}
		}
		public ObjectsQueryResult(ICollection[] results) {
			this.results = results;
		}
	}
}
