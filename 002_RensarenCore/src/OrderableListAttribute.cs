/*
 * Inspector attributes that set up a reorderable list field through public flags and strings. Two
 * attributes share one base class and identical constructor chains. Every shorter constructor ends
 * in the six-argument one. That constructor stores its arguments and always sets sortable and
 * labels to true.
 */
using UnityEngine;

namespace Rensaren.Core
{
	public abstract class OrderableListAttributeBase : PropertyAttribute
	{
		/// <summary>
		/// Public so that code reading the attribute can check them; no constructor takes sortable
		/// or labels as an argument.
		/// </summary>
		public bool add, remove, draggable, sortable, labels;
		public string elementNameProperty, elementNameOverride, elementIconPath;
	}

	public class InterfaceOrderableListAttribute : OrderableListAttributeBase
	{
        /// <summary>
        /// Passes null to the single-string constructor, which gives add, remove and draggable true
        /// and no name, override or icon.
        /// </summary>
        public InterfaceOrderableListAttribute() : this(null)
        {
        }

        public InterfaceOrderableListAttribute(string elementNameProperty)
            : this(true, true, true, elementNameProperty, null, null)
        {
        }

        /// <summary>
        /// The second string is the icon path, not the name override: ("id", "Icons/x") leaves
        /// elementNameOverride null.
        /// </summary>
        public InterfaceOrderableListAttribute(
            string elementNameProperty, string elementIconPath)
            : this(true, true, true, elementNameProperty, null, elementIconPath)
        {
        }

        public InterfaceOrderableListAttribute(
            string elementNameProperty, string elementNameOverride, string elementIconPath)
            : this(true, true, true, elementNameProperty, elementNameOverride, elementIconPath)
        {
        }

        /// <summary>
        /// Called with three bools and two strings, this overload is chosen. The second string then
        /// becomes elementIconPath and elementNameOverride stays null.
        /// </summary>
        public InterfaceOrderableListAttribute(
            bool add, bool remove, bool draggable,
            string elementNameProperty = null, string elementIconPath = null)
            : this(add, remove, draggable, elementNameProperty, null, elementIconPath)
        {
        }

        public InterfaceOrderableListAttribute(
            bool add, bool remove, bool draggable,
            string elementNameProperty = null,
            string elementNameOverride = null, string elementIconPath = null)
        {
            this.add = add;
            this.remove = remove;
            this.draggable = draggable;
            this.elementNameProperty = elementNameProperty;
            this.elementNameOverride = elementNameOverride;
            this.elementIconPath = elementIconPath;
            sortable = true;
            labels = true;
        }
	}

	public class OrderableListAttribute : OrderableListAttributeBase
	{
        /// <summary>
        /// Same chain as InterfaceOrderableListAttribute: add, remove and draggable default to
        /// true, with no names and no icon.
        /// </summary>
        public OrderableListAttribute() : this(null)
        {
        }

        public OrderableListAttribute(string elementNameProperty)
            : this(true, true, true, elementNameProperty, null, null)
        {
        }

        public OrderableListAttribute(
            string elementNameProperty, string elementIconPath)
            : this(true, true, true, elementNameProperty, null, elementIconPath)
        {
        }

        public OrderableListAttribute(
            string elementNameProperty, string elementNameOverride, string elementIconPath)
            : this(true, true, true, elementNameProperty, elementNameOverride, elementIconPath)
        {
        }

        /// <summary>
        /// As in the interface variant, a second trailing string here is the icon path.
        /// </summary>
        public OrderableListAttribute(
            bool add, bool remove, bool draggable,
            string elementNameProperty = null, string elementIconPath = null)
            : this(add, remove, draggable, elementNameProperty, null, elementIconPath)
        {
        }

        public OrderableListAttribute(
            bool add, bool remove, bool draggable,
            string elementNameProperty = null,
            string elementNameOverride = null, string elementIconPath = null)
        {
            this.add = add;
            this.remove = remove;
            this.draggable = draggable;
            this.elementNameProperty = elementNameProperty;
            this.elementNameOverride = elementNameOverride;
            this.elementIconPath = elementIconPath;
            sortable = true;
            labels = true;
        }
	}
}
