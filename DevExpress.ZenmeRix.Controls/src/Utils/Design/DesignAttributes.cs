using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	#region Cosmetic attributes
	/// <summary>
	/// Specifies the display name for a property, event, or public void method which takes no arguments.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)] 
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
	public sealed class DisplayNameAttribute : Attribute {
		string displayName;

		public DisplayNameAttribute(string name) {
			displayName = name;
		}

		public string DisplayName { get { return displayName; } }
	} 
	#endregion

	#region DesignerActionList
	/// <summary>
	/// Defines a base class for the <see cref="T:System.ComponentModel.Design.DesignerActionList"/> class which acts as a container for a list of <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> objects with which a designer host (such as Visual Studio .NET) interacts to display smart tags.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1012:AbstractTypesShouldNotHaveConstructors")]
	public class DesignerActionList {
		private IComponent component;
		private bool autoShow;
		/// <summary>
		/// Initializes an instance of the <see cref="DesignerActionList"/> class.
		/// </summary>
		/// <param name="component"><see cref="IComponent"/>. A component associated with the <see cref="T:System.ComponentModel.Design.DesignerActionList"/>.</param>
		public DesignerActionList(IComponent component) {
			this.component = component;
		}
		/// <summary>
		/// Only the first matching attribute is used, including inherited ones.
		/// </summary>
		private object GetCustomAttribute(MemberInfo info, System.Type attributeType) {
			object[] attrs = info.GetCustomAttributes(attributeType, true);
			if (attrs.Length > 0) return attrs[0];
			return null;
		}
		/// <summary>
		/// All three outputs start empty; the display name falls back to the member name when the
		/// attribute is absent or empty.
		/// </summary>
		private void GetMemberDisplayProperties(MemberInfo info, out string displayName, out string description, out string category) {
			category = description = displayName = string.Empty;
			DescriptionAttribute attr2 = this.GetCustomAttribute(info, typeof(DescriptionAttribute)) as DescriptionAttribute;
			if (attr2 != null) description = attr2.Description;
			DisplayNameAttribute attr = this.GetCustomAttribute(info, typeof(DisplayNameAttribute)) as DisplayNameAttribute;
			if (attr != null) displayName = attr.DisplayName;
			CategoryAttribute attr3 = this.GetCustomAttribute(info, typeof(CategoryAttribute)) as CategoryAttribute;
			if (attr3 != null) category = attr3.Category;
			if ((displayName == null) || (displayName.Length == 0)) displayName = info.Name;
		}
	
		/// <summary>
		/// Returns null when there is no component or it is not sited, for example outside a
		/// designer.
		/// </summary>
		public object GetService(Type serviceType) {
			if ((this.component != null) && (this.component.Site != null))
				return this.component.Site.GetService(serviceType);
			return null;
		}

		/// <summary>
		/// Retrieves the collection of items for which to create tasks.
		/// </summary>
		/// <returns>The smart tag items <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/> associated with this list. When overridden in a derived class, contains the <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> elements for the list.</returns>
		public virtual DesignerActionItemCollection GetSortedActionItems() {
			// The base list always yields an empty collection; derived lists override this to
			// supply items.
			return new DesignerActionItemCollection();
		}

		/// <summary>Gets a value indicating whether to automatically display the set of tasks (<see cref="T:System.ComponentModel.Design.DesignerActionItem"/>) associated with the current <see cref="T:System.ComponentModel.Design.DesignerActionList"/>.</summary>
		/// <value><b>true</b> to automatically display the set of tasks associated with the current <see cref="T:System.ComponentModel.Design.DesignerActionList"/>; <b>false</b> to display the associated tasks in response to the user's selection of the Smart Tag panel. The default property value is <b>false</b>.</value>
		public virtual bool AutoShow {
			get { return this.autoShow; }
			set { this.autoShow = value; }
		}

		/// <summary>Gets the component that is related to this <see cref="DesignerActionList"/>.</summary>
		/// <value>A <see cref="IComponent"/> that represents the component that is the context for the <see cref="T:System.ComponentModel.Design.DesignerActionList"/>.</value>
		public IComponent Component { get { return this.component; } }
	}
	#endregion

	#region DesignerActionItemCollection
	/// <summary>
	/// Defines a base class for the <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/> class which acts as a container for <b>DesignerActionItem</b> objects.
	/// </summary>
	public class DesignerActionItemCollection : CollectionBase {

		/// <summary>
		/// Adds a <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> to the end of the <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> to be added to the end of the <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/>.</param>
		/// <returns>The zero-based index where the item was added.</returns>
		public int Add(DesignerActionItem value) { return this.List.Add((object) value); }
		
		/// <summary>
		/// Determines whether a specified item is in the list.
		/// </summary>
		/// <param name="value">The item to locate in the list.</param>
		/// <returns><b>true</b> if item is found in the <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/>; otherwise, <b>false</b>.</returns>
		public bool Contains(DesignerActionItem value) { return this.List.Contains((object) value); }

		/// <summary>
		/// Copies the contents of the collection into an array.
		/// </summary>
		/// <param name="array">An array of type <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> to contain the copied collection.</param>
		/// <param name="index">The index of the target array at which to begin inserting.</param>
		public void CopyTo(DesignerActionItem[] array, int index) { this.List.CopyTo((Array) array, index); }
		
		/// <summary>
		/// Determines the index of a specific item in the list.
		/// </summary>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> whose index is to be determined.</param>
		/// <returns>The index of the item if found in the list; otherwise, -1.</returns>
		public int IndexOf(DesignerActionItem value) { return this.List.IndexOf((object) value); } 
		
		/// <summary>
		/// Inserts an item into the list at a specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> to insert.</param>
		public void Insert(int index, DesignerActionItem value) { this.List.Insert(index, (object) value); } 
		
		/// <summary>
		/// Removes the first occurrence of a specified item from the list.
		/// </summary>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> to remove from the <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/>.</param>
		public void Remove(DesignerActionItem value) { this.List.Remove((object) value); }
		
		/// <summary>
		/// Gets and sets the element at the specified index.
		/// </summary>
		/// <value>The <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> at the specified index.</value>
		public DesignerActionItem this[int index] {
			// The "as" cast returns null instead of throwing if a non-item object was stored
			// through the untyped list.
			get { return List[index] as DesignerActionItem; }
			set { this.List[index] = value; }
		}
	}
	#endregion

	#region DesignerActionListCollection
	/// <summary>
	/// Defines an collection object that contains a collection of <see cref="DesignerActionList"/> items.
	/// </summary>
	public class DesignerActionListCollection : CollectionBase {
		/// <summary>
		/// Initializes a new instance of the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/> class with no items.
		/// </summary>
		public DesignerActionListCollection() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/> class for a given <see cref="T:System.ComponentModel.Design.DesignerActionList"/>.
		/// </summary>
		/// <param name="actionList"><see cref="T:System.ComponentModel.Design.DesignerActionList"/>. The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> contained in the collection.</param>
		public DesignerActionListCollection(DesignerActionList actionList) { this.Add(actionList); }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/> class with an array of <see cref="DesignerActionList"/> items.
		/// </summary>
		/// <param name="value">An array of <see cref="DesignerActionList"/> objects.</param>
		public DesignerActionListCollection(DesignerActionList[] value) { this.AddRange(value); }

		/// <summary>
		/// Adds a <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to the end of the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to be added to the end of the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/>.</param>
		/// <returns>The zero-based index where the item was added.</returns>
		public int Add(DesignerActionList value) { return this.List.Add((object) value); }

		/// <summary>
		/// Adds an array of <see cref="T:System.ComponentModel.Design.DesignerActionList"/> items to the end of the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/>.
		/// </summary>
		/// <param name="value">An array of type <see cref="T:System.ComponentModel.Design.DesignerActionList"/> items to add to the collection.</param>
		public void AddRange(DesignerActionList[] value) {
			// A null array is rejected before any item is added, so the collection is left
			// unchanged.
			if (value == null) throw new ArgumentNullException("value");
			for (int i = 0; i < value.Length; i++) this.Add(value[i]);
		}

		/// <summary>
		/// Adds the contents of a <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/> to the end of the collection.
		/// </summary>
		/// <param name="value">A <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/> containing the items to add to the collection.</param>
		public void AddRange(DesignerActionListCollection value) {
			if (value == null) throw new ArgumentNullException("value");
			// Count is read once, so adding a collection to itself copies only its original items.
			int count = value.Count;
			for (int i = 0; i < count; i++) this.Add(value[i]);
		}

		/// <summary>
		/// Determines whether a specified item is in the list.
		/// </summary>
		/// <param name="value">The item to locate in the list.</param>
		/// <returns><b>true</b> if item is found in the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/>; otherwise, <b>false</b>.</returns>
		public bool Contains(DesignerActionList value) { return this.List.Contains((object) value); }

		/// <summary>
		/// Copies the contents of the collection into an array.
		/// </summary>
		/// <param name="array">An array of type <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to contain the copied collection.</param>
		/// <param name="index">The index of the target array at which to begin inserting.</param>
		public void CopyTo(DesignerActionList[] array, int index) { this.List.CopyTo((Array) array, index); }

		/// <summary>
		/// Determines the index of a specific item in the list.
		/// </summary>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> whose index is to be determined.</param>
		/// <returns>The index of the item if the item is found in the list; otherwise, -1.</returns>
		public int IndexOf(DesignerActionList value) { return this.List.IndexOf((object) value); } 

		/// <summary>
		/// Inserts an item into the list at a specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to insert.</param>
		public void Insert(int index, DesignerActionList value) { this.List.Insert(index, (object) value); }

		/// <summary>
		/// Removes the first occurrence of a specified item from the list.
		/// </summary>
		/// <param name="value">The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to remove from the <see cref="T:System.ComponentModel.Design.DesignerActionListCollection"/>.</param>
		public void Remove(DesignerActionList value) { this.List.Remove((object) value); }

		/// <summary>
		/// Gets and sets the element at the specified index.
		/// </summary>
		/// <value>The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> at the specified index.</value>
		public DesignerActionList this[int index] {
			// Returns null rather than throwing if the slot holds an object of another type.
			get { return List[index] as DesignerActionList; }
			set { this.List[index] = value; }
		}
	}
	#endregion

	#region DesignerActionTextItem
	/// <summary>
	/// Represents a single static text item in the <see cref="T:System.ComponentModel.Design.DesignerActionList"/> debug. <b>DesignerActionTextItems</b> collection.
	/// </summary>
	public class DesignerActionTextItem : DesignerActionItem {
		/// <summary>
		/// Creates a new instance of a <see cref="T:System.ComponentModel.Design.DesignerActionTextItem"/>.
		/// </summary>
		/// <param name="displayName">The display name for the item</param>
		/// <param name="category">The name of the category that the item is associated with</param>
		public DesignerActionTextItem(string displayName, string category) : base(displayName, category, null) { }
	}
	#endregion

	#region DesignerActionPropertyItem
	/// <summary>
	/// Represents a single property-bound smart tag item within a <see cref="T:System.ComponentModel.Design.DesignerActionList"/>.
	/// </summary>
	public class DesignerActionPropertyItem : DesignerActionItem {
		private string memberName;
		private IComponent relatedComponent;

		/// <summary>Initializes a new instance of the <see cref="DesignerActionPropertyItem"/> class.</summary>
		/// <param name="memberName">A <see cref="string"/> that specifies the name of the property or method. For a const property, this is the value of the const field.</param>
		/// <param name="displayName">A <see cref="T:string"/> that specifies the text to be displayed in the designer interface.</param>
		public DesignerActionPropertyItem(string memberName, string displayName) : this(memberName, displayName, null, null) { }

		/// <summary>Initializes a new instance of the <see cref="DesignerActionPropertyItem"/> class.</summary>
		/// <param name="memberName">A <see cref="string"/> that specifies the name of the property or method. For a const property, this is the value of the const field.</param>
		/// <param name="displayName">A <see cref="T:string"/> that specifies the text to be displayed in the designer interface.</param>
		/// <param name="category">A <see cref="string"/> that specifies the name of the category that the item is associated with.</param>
		public DesignerActionPropertyItem(string memberName, string displayName, string category) : this(memberName, displayName, category, null) { }

		/// <summary>Initializes a new instance of the <see cref="DesignerActionPropertyItem"/> class.</summary>
		/// <param name="memberName">A <see cref="string"/> that specifies the name of the property or method. For a const property, this is the value of the const field.</param>
		/// <param name="displayName">A <see cref="T:string"/> that specifies the text to be displayed in the designer interface.</param>
		/// <param name="category">A <see cref="string"/> that specifies the name of the category that the item is associated with.</param>
		/// <param name="description">A <see cref="string"/> that specifies descriptive text about the item. This is a tooltip displayed in the designer interface.</param>
		public DesignerActionPropertyItem(string memberName, string displayName, string category, string description) : base(displayName, category, description) {
			this.memberName = memberName;
		}
	
		/// <summary>Gets the name of the property that provides a value for the smart tag item.</summary>
		/// <value>A<see cref="string"/> that specifies the name of the property. This property has a null value for a const-bound property.</value>
		public string MemberName { get { return this.memberName; } }
		/// <summary>
		/// Defaults to null; setting it ties the item to a component other than the list's own.
		/// </summary>
		public IComponent RelatedComponent { 
			get { return this.relatedComponent; }
			set { this.relatedComponent = value; }
		}
	}
	#endregion

	#region
	[AttributeUsage(AttributeTargets.Class), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
	public sealed class DefaultBindingPropertyAttribute : System.Attribute {
		public DefaultBindingPropertyAttribute(string name) {
		}
	}

	[AttributeUsage(AttributeTargets.Class), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
	public sealed class DockingAttribute : System.Attribute {
		public DockingAttribute(DockingBehavior dock) {
		}
	}
	#endregion
	#region ComplexBindingProperties
	[AttributeUsage(AttributeTargets.Class), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
	public sealed class ComplexBindingProperties : System.Attribute {
		/// <summary>
		/// Specifies the properties that allow to bind the control to a data source dynamically.
		/// </summary>
		/// <param name="dataSource">A <see cref="string"/> value. This property specifies the name of the property used to bind the control to a data source.</param>
		/// <param name="dataMember">A <see cref="string"/> value. This property specifies the name of the property used to specify the name of the data collection within the data source, which the control will be bound to.</param>
		public ComplexBindingProperties(string dataSource, string dataMember) {
		}
	}
	#endregion
}
