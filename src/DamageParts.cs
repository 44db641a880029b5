/*
 * Collects meshes to deform and passes them by SendMessage to components on the same object.
 */
using UnityEngine;

using System.Collections.Generic;

public class DamageParts : MonoBehaviour {

	public List<MeshFilter> deformMeshesList;

	public GameObject dashboard;
	public GameObject saloon;
	
	public void  AddDamagePart( MeshFilter part) {
		deformMeshesList.Add(part);
	}

	/// <summary>
	/// Messages go out in this order: the count, then each mesh in list order, then SetDeformation.
	/// </summary>
	public void  SetDamageParts() {
		SendMessage("SetDeformMeshesLength", deformMeshesList.Count);
		foreach (var p in deformMeshesList)
			SendMessage("SetDeformMeshes", p);
		SendMessage("SetDeformation");
	}
	
	/// <summary>
	/// Resets the deform meshes and then applies the deformation again.
	/// </summary>
	public void  SetNoDamageParts() {
		SendMessage("ResetDeformMeshes");
		SendMessage("SetDeformation");
	}
}
