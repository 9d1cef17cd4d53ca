/*
 * Copies and converts objects by reflection. CreateDeepClone builds a new list of the same type
 * for IList input, cloning ICloneable items and sharing the rest. It then replaces each writable
 * ICloneable reference-type property with a clone. For other input it works on the input object
 * itself. ConvertCollection and ConvertObject return the input unchanged when it already fits the
 * target type. Otherwise they build the target with its parameterless constructor:
 * ConvertCollection fills it item by item through ConvertObject, and ConvertObject copies
 * same-named properties as clones.
 */
using System.Reflection;

namespace Ixneren.Tools.Sys
{
    using System;
    using System.Collections;
    using System.Diagnostics;

    /// <summary>
    /// Class for cloning and converting objects
    /// </summary>
    public class CloningConverting
    {
        /// <summary>
        /// Deep Clone object, list. It do it by using ICloneable interface.
        /// Instead that using for cloning MemberwiseClone() methot.
        /// </summary>
        /// <param name="memberwiseClon"></param>
        /// <returns></returns>
        public static object CreateDeepClone(object memberwiseClon)
        {
            if (memberwiseClon == null)
            {
                return null;
            }

            // For input that is not an IList, obj stays the same instance, so the property pass
            // below writes the clones back into the input and returns it.
            object obj = memberwiseClon;

            if (memberwiseClon is IList)
            {
                // Needs a public parameterless constructor on the list type; for example, a
                // List<string> of {"a", null} becomes a new List<string> holding "a" and null.
                obj = Activator.CreateInstance(memberwiseClon.GetType());

                foreach (object item in (IList)memberwiseClon)
                {
                    try
                    {
                        if (item == null)
                        {
                            (obj as IList).Add(null);
                            continue;
                        }

                        // Items that do not implement ICloneable are added as they are, like the
                        // properties below. A failing item is traced and the loop goes on.
                        if (item.GetType().GetInterface(typeof(ICloneable).FullName) != null)
                        {
                            (obj as IList).Add((item as ICloneable).Clone());
                        }
                        else
                            (obj as IList).Add(item);
                    }
                    catch (Exception ex)
                    {
                        // Only the failing item is dropped; the remaining items are still copied.
                        TraceS.Trace.TraceData(TraceEventType.Warning, 0, "Creating deep clone throw exception.", ex, memberwiseClon);
                    }
                }
            }

            foreach (PropertyInfo p in obj.GetType().GetProperties())
            {
                try
                {
                    // for lists
                    if (p.Name == "Item" && obj is IList)
                    {
                        // The list indexer is named Item and needs an index, so reading it without
                        // one would fail.
                        continue;
                    }

                    // The check is on the declared property type, so a property typed as object
                    // keeps its value even if it holds an ICloneable instance.
                    if (!p.PropertyType.IsValueType
                        && p.CanWrite
                        && p.PropertyType.GetInterface(typeof(ICloneable).FullName) != null
                        && p.GetValue(memberwiseClon, null) != null)
                    {
                        p.SetValue(obj, (p.GetValue(memberwiseClon, null) as ICloneable).Clone(), null);
                    }
                }
                catch (Exception ex)
                {
                    TraceS.Trace.TraceData(TraceEventType.Warning, 0, "Creating deep clone throw exception.", ex, p, memberwiseClon);
                }
            }

            return obj;
        }

        /// <summary>
        /// Convert list objects to retType objects, for those clone can not using.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="retTypeOfCollection"></param>
        /// <param name="retTypeOfCollectionItem"></param>
        /// <returns></returns>
        public static object ConvertCollection(object list, Type retTypeOfCollection, Type retTypeOfCollectionItem)
        {
            if (list == null)
            {
                return null;
            }

            // Returns the input itself, not a copy, when it already fits the target: the exact
            // type, a subclass, or an implemented interface matched by full name.
            if (list.GetType() == retTypeOfCollection)
            {
                return list;
            }

            if (list.GetType().IsSubclassOf(retTypeOfCollection))
            {
                return list;
            }

            if (list.GetType().GetInterface(retTypeOfCollection.FullName) != null)
            {
                return list;
            }

            // The target type must have a parameterless constructor and implement IList, and the
            // input is read as an IList.
            object obj = Activator.CreateInstance(retTypeOfCollection);

            IList objList = (IList)obj;

            foreach (object item in list as IList)
            {
                if (item == null)
                {
                    // Null items are dropped here, unlike in CreateDeepClone, which keeps them, so
                    // the result can be shorter than the input.
                    continue;
                }

                objList.Add(ConvertObject(item, retTypeOfCollectionItem));
            }

            return objList;
        }

        /// <summary>
        /// Convert object to retType object
        /// </summary>
        /// <param name="retType"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static object ConvertObject(object obj, Type retType)
        {
            if (obj == null)
            {
                return null;
            }

            if (obj.GetType() == retType)
            {
                return obj;
            }

            if (obj.GetType().IsSubclassOf(retType))
            {
                return obj;
            }

            if (obj.GetType().GetInterface(retType.FullName) != null)
            {
                return obj;
            }

            object retObject = Activator.CreateInstance(retType);

            // Matches the public instance property names of retType against the source. A name
            // missing on the source, a null value, or a value that is not ICloneable passes null
            // to the setter. For example, a source Name of "x" gives the target Name "x", while a
            // target property the source lacks gets null.
            foreach (PropertyInfo propertyInfo in retType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                object item = obj.GetType().GetProperty(propertyInfo.Name)?.GetValue(obj, null);
                propertyInfo.SetValue(retObject, (item as ICloneable)?.Clone(), null);
            }

            return retObject;
        }
    }
}
