/*
 * Wraps one instantiated form object and its spawn point so GameManager can show, hide and return
 * it. Each Form listens for Ground events and resets itself when an event carries its own ID.
 */
using UnityEngine;

public class Form : IFormData{
	//For Managing Item in Scene

	public GameObject itemObject;
	public int ID;
	Transform spawnPoint;


	public int formID { get; set; }
	public int spawnID { get; set; }

	public Form(int id,GameObject item, Transform point,IFormData formData){
		ID = id;
		itemObject = item;
		spawnPoint = point;
		formID = formData.formID;
		spawnID = formData.spawnID;
		// Passing this gives the FX component the IDs copied above before DisableObject hides it,
		// so they are already set when it first starts.
		itemObject.GetComponent<FXController>().SetFormData(this);
		DisableObject();
        GameEvent.OnEventCall += OnGroundDetect;
	}

	public void DisableObject(){
		itemObject.SetActive(false);
		itemObject.transform.position = spawnPoint.position;
	}

	public void DestoryObject(){
        GameEvent.UnSubscribe(OnGroundDetect);
		Object.Destroy(itemObject);
	}

	public void EnableObject(){
		itemObject.SetActive(true);
	}

	public void Stop(){
		itemObject.GetComponent<Rigidbody2D>().isKinematic = true;
	}

	public void Reset(){
		itemObject.transform.position = spawnPoint.position;
		DisableObject();
	}

    public void OnGroundDetect(GameEventParameter parameter,object content)
    {
 
        if (parameter == GameEventParameter.Ground && (int)content == ID)
        {
            Reset();
        }
    }
}
