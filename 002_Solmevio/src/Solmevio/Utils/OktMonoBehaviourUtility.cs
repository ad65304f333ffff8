using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Reflection helpers for components.
	/// </summary>
	public static class OktMonoBehaviourUtility
	{
		#region Methods
		/// <summary>
		/// Wires the serialized GameObject and component fields of pTarget (public or
		/// [SerializeField], not [IgnoreAutoReference]) to the objects under it named like the
		/// field: "m_labelName", or "m_vItems[0]", "m_vItems[1]" ... for an array. With bInverse the
		/// direction turns: the referenced objects are renamed after their fields.
		/// </summary>
		public static void ScanFieldReferences(MonoBehaviour pTarget, bool bInverse)
		{
			const BindingFlags eFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type pType = pTarget.GetType(); pType != null && pType != typeof(MonoBehaviour); pType = pType.BaseType)
			{
				foreach (FieldInfo pField in pType.GetFields(eFlags))
				{
					Type pElement = pField.FieldType.IsArray ? pField.FieldType.GetElementType() : pField.FieldType;
					bool bSerialized = pField.IsPublic || pField.IsDefined(typeof(SerializeField), true);
					bool bReference = pElement == typeof(GameObject) || typeof(Component).IsAssignableFrom(pElement);
					if (!bSerialized || !bReference || pField.IsDefined(typeof(IgnoreAutoReferenceAttribute), true))
					{
						continue;
					}

					if (bInverse)
					{
						object pValue = pField.GetValue(pTarget);
						Array vValues = pValue as Array;
						if (vValues == null)
						{
							Rename(pValue as UnityEngine.Object, pField.Name);
						}
						else
						{
							for (int i = 0; i < vValues.Length; i++)
							{
								Rename(vValues.GetValue(i) as UnityEngine.Object, pField.Name + "[" + i + "]");
							}
						}
					}
					else if (pField.FieldType.IsArray)
					{
						List<object> lFound = new List<object>();
						object pFound;
						while ((pFound = FindReference(pTarget.transform, pField.Name + "[" + lFound.Count + "]", pElement)) != null)
						{
							lFound.Add(pFound);
						}
						Array vFound = Array.CreateInstance(pElement, lFound.Count);
						for (int i = 0; i < lFound.Count; i++)
						{
							vFound.SetValue(lFound[i], i);
						}
						pField.SetValue(pTarget, vFound);
					}
					else
					{
						object pFound = FindReference(pTarget.transform, pField.Name, pElement);
						if (pFound != null)
						{
							pField.SetValue(pTarget, pFound);
						}
					}
				}
			}
		}

		/// <summary>
		/// The object named sName under pRoot (depth first) as pType: the GameObject itself or its
		/// component of that type; null when there is none.
		/// </summary>
		private static object FindReference(Transform pRoot, string sName, Type pType)
		{
			for (int i = 0; i < pRoot.childCount; i++)
			{
				Transform pChild = pRoot.GetChild(i);
				if (pChild.gameObject.name == sName)
				{
					object pFound = pType == typeof(GameObject) ? (object)pChild.gameObject : pChild.GetComponent(pType);
					if (pFound != null)
					{
						return pFound;
					}
				}
				object pDeeper = FindReference(pChild, sName, pType);
				if (pDeeper != null)
				{
					return pDeeper;
				}
			}
			return null;
		}

		private static void Rename(UnityEngine.Object pObject, string sName)
		{
			if (pObject is GameObject)
			{
				pObject.name = sName;
			}
			else if (pObject is Component)
			{
				((Component)pObject).gameObject.name = sName;
			}
		}
		#endregion
	}
}
