/*
 * Holds a drawing's shapes in one list that XmlSerializer writes and reads under a ShapeList root.
 * Add and Remove change the list, GetList returns it whole or filtered by exact type, and
 * GetSelectedShapes picks the shapes with Selected set. A static counter, shared by every
 * instance, rises with each Add.
 */
using LePaint.Shapes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace LePaint.Controller
{
    /// <summary>
    /// Each XmlInclude lets the serializer write and read list items of that derived type, tagged
    /// with their type, even though the list is declared as LeShape.
    /// </summary>
    [XmlRootAttribute("ShapeList")]
    [XmlInclude(typeof(Pentagon))]
    [XmlInclude(typeof(Hexagon))]
    [XmlInclude(typeof(Heptagon))]
    [XmlInclude(typeof(Parallelogram))]
    [XmlInclude(typeof(Square))]
    [XmlInclude(typeof(Cylinder))]
    [XmlInclude(typeof(Cube))]
    [XmlInclude(typeof(Decagon))]
    [XmlInclude(typeof(Rhombus))]
    [XmlInclude(typeof(Triangle))]
    [XmlInclude(typeof(Nonagon))]
    [XmlInclude(typeof(LeRectangle))]
    [XmlInclude(typeof(OvalShape))]
    [XmlInclude(typeof(Octagon))]
    [XmlInclude(typeof(RoundRectShape))]
    [XmlInclude(typeof(FiveStar))]
    [XmlInclude(typeof(PolyStar))]
    [XmlInclude(typeof(ArrowShape))]
    [XmlInclude(typeof(TextShape))]
    [XmlInclude(typeof(LeShape))]
    [XmlInclude(typeof(ZoneShape))]
    [XmlInclude(typeof(BoundaryShape))]
    public class XMLShapes
    {
        /// <summary>
        /// Counts Add calls on every instance; Remove does not lower it, so it can exceed the
        /// number of shapes held.
        /// </summary>
        public static Int32 Total = 0;
        
        public List<LeShape> ShapeList;
        
        public XMLShapes()
        {
            ShapeList = new List<LeShape>();
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of t are left out; a null t gives an empty
        /// list.
        /// </summary>
        public List<LeShape> GetList(Type t)
        {
            List<LeShape> list = new List<LeShape>();

            if (t != null)
            {
                foreach (LeShape item in ShapeList)
                {
                    if ((item.GetType()).Equals(t))
                    {
                        list.Add(item);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the stored list itself, so the caller's changes alter the shapes held here.
        /// </summary>
        public List<LeShape> GetList()
        {
            return this.ShapeList;
        }

        internal void Remove(LeShape leShape)
        {
            ShapeList.Remove(leShape);
        }

        internal void Add(LeShape leShape)
        {
            this.ShapeList.Add(leShape);
            Total++;
        }

        internal void AddFriend(LeShape leShape)
        {
        }

        private void Clear()
        {
            this.ShapeList = new List<LeShape>();
        }

        internal List<LeShape> GetSelectedShapes()
        {
            List<LeShape> list = new List<LeShape>();
            foreach (LeShape item in ShapeList)
            {
                if (item.Selected) list.Add(item);
            }
            return list;
        }
    }

}
