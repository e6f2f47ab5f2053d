// Stand-in for Unity's Instantiate: deep-copies an object and its children, copies every
// component's serialized fields, and points references into the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // Only a GameObject or a component can be cloned here, and any other Object fails this
            // cast, whereas Unity's Instantiate also clones other Objects such as ScriptableObject
            // assets.
            var sourceRoot = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.SuspendAwake();
            GameObject root = null;
            try
            {
                root = CloneObject(sourceRoot, map);
                root.name = sourceRoot.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component source && !(source is Transform))
                    {
                        CopyFields(source, pair.Value, map);
                    }
                }
                if (parent != null)
                {
                    root.transform.SetParent(parent, worldSpace);
                }
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                }
            }
            finally
            {
                if (root != null)
                {
                    Engine.ResumeAwake(root);
                }
            }
            return map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy._activeSelf = source._activeSelf;
            var t = copy.transform;
            // Of a RectTransform's layout only sizeDelta is carried over here, whereas a clone
            // made by Unity also keeps the source's anchors and pivot.
            if (source.transform is RectTransform sourceRect)
            {
                ((RectTransform)t).sizeDelta = sourceRect.sizeDelta;
            }
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.localEulerAngles = source.transform.localEulerAngles;
            map[source] = copy;
            map[source.transform] = t;
            foreach (var component in source._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (var child in source.transform._children)
            {
                var childCopy = CloneObject(child.gameObject, map);
                childCopy.transform._parent = t;
                t._children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in Fields(source.GetType()))
            {
                field.SetValue(target, Copy(field.GetValue(source), map));
            }
        }

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(Copy(item, map));
                    }
                    return listCopy;
            }
            var type = value.GetType();
            if (type.IsClass && IsSerializableClass(type))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// The stand-in's own types keep all their state; the game's types copy what Unity
        /// serializes: public or [SerializeField] fields of serializable types.
        /// </summary>
        private static FieldInfo[] Fields(Type type)
        {
            lock (FieldCache)
            {
                if (FieldCache.TryGetValue(type, out var cached))
                {
                    return cached;
                }
                var fields = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsDefined(typeof(NonSerializedAttribute)))
                        {
                            continue;
                        }
                        if (IsEngineType(t))
                        {
                            if (!f.IsInitOnly)
                            {
                                fields.Add(f);
                            }
                        }
                        else if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && IsSerializable(f.FieldType))
                        {
                            fields.Add(f);
                        }
                    }
                }
                cached = fields.ToArray();
                FieldCache[type] = cached;
                return cached;
            }
        }

        private static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            // Arrays of arrays pass this test, and so do lists of lists at the List<> branch
            // below, although Unity's serializer does not serialize nested arrays or nested lists.
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            if (type.IsValueType && IsEngineType(type))
            {
                return true;
            }
            return IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type)
        {
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType)
            {
                return false;
            }
            if (type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return type.IsSerializable || type.IsDefined(typeof(SerializableAttribute), false);
        }
    }
}
