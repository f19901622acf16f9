/*
 * Common base for response objects: it carries four string values and a reflection-driven copy.
 * deepCopy builds a new instance of the runtime type and walks its public fields and its public
 * settable properties. It clones ICloneable values, recurses into nested BaseContent values and
 * copies every other value by reference.
 */
using System;
using System.Reflection;

namespace sellario
{
    [Serializable]
    public class BaseContent 
    {
        public string Jwt { get; set; }
        public string Encode_str { get; set; }
        public string Result { get; set; }
        public string Errorcode { get; set; }
        /// <summary>
        ///    深度拷贝实现
        /// </summary>
        public object deepCopy()
        {
            object newObj = null;
            Type t = this.GetType();
            if (t.IsValueType)
            {
                newObj = this;
            }
            else
            {
                // CreateInstance needs a public parameterless constructor on the runtime type; a
                // subclass without one makes the copy throw.
                newObj = Activator.CreateInstance(t);
                // GetMembers returns public members only, so private fields, including
                // auto-property backing fields, are reached only through their public properties.
                MemberInfo[] members = this.GetType().GetMembers();
                foreach (MemberInfo member in members)
                {
                    if (member.MemberType == MemberTypes.Field)
                    {
                        FieldInfo field = (FieldInfo)member;
                        // 字段拷贝
                        object fieldValue = field.GetValue(this);
                        if (fieldValue is ICloneable)
                        {
                            field.SetValue(newObj, (fieldValue as ICloneable).Clone());
                        }
                        else if (fieldValue is BaseContent)
                        {
                            field.SetValue(newObj, ((BaseContent)(fieldValue)).deepCopy());
                        }
                        else
                        {
                            // Lists and other non-cloneable objects are shared with the source, so
                            // changing such a list through one object changes it in both.
                            field.SetValue(newObj, fieldValue);
                        }
                    }
                    else if (member.MemberType == MemberTypes.Property)
                    {
                        PropertyInfo pInfo = (PropertyInfo)member;
                        // A null setter means a read-only or privately set property, and the copy
                        // keeps that property's default value.
                        MethodInfo mInfo = pInfo.GetSetMethod(false);
                        if (mInfo != null)
                        {
                            object propValue = pInfo.GetValue(this, null);
                            if (propValue is ICloneable)
                            {
                                pInfo.SetValue(newObj, (propValue as ICloneable).Clone(), null);
                            }
                            else if (propValue is BaseContent)
                            {
                                pInfo.SetValue(newObj, ((BaseContent)(propValue)).deepCopy(), null);
                            }
                            else
                            {
                                pInfo.SetValue(newObj, propValue, null);
                            }
                        }
                    }// end if
                }// end foreach
            }//ed else
            return newObj;
        }
    }
}//end namespace
