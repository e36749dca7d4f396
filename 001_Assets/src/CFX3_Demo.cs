/*
 * Treats each child of this object as an effect template, lets the user step through them with the
 * arrow keys or the on-screen buttons, and spawns a copy of the selected one where a mouse click
 * hits the ground collider, or, with auto-spawn on, in a line or at random spots around this
 * object. Every copy goes into a shared list. A coroutine started in Awake removes destroyed
 * entries from that list every five seconds, and the Delete key destroys every copy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CFX3_Demo : MonoBehaviour
{
	public Renderer groundRenderer;
	public Collider groundCollider;

	/// <summary>
	/// Filled once in Awake, before OnGUI reads it. unitPos indexes it, and prevButt and nextButt
	/// keep it within 0 to Length-1 by wrapping at both ends.
	/// </summary>
	GameObject[] Demos;
	int unitPos;

	public bool orderedSpawns = true;
	public float step = 1.0f;
	public float range = 5.0f;

	/// <summary>
	/// Used as the X offset of the next ordered auto-spawn. With step 1 and range 5 it goes -5,
	/// then -6 wraps to 5, then 4, 3 and on down to -5 before wrapping again.
	/// </summary>
	private float UnitDefaultY = -5f;
	/// <summary>
	/// Seconds between auto-spawns, typed in the GUI. Only digits and dots survive, so text such as
	/// "1.2.3" or an empty field can still fail to parse.
	/// </summary>
	string spawnRate = "5";

	bool autoSpawn;
	bool fastMode;

	/// <summary>
	/// Can hold null entries once Unity destroys an instance elsewhere. autoDestruct prunes those.
	/// </summary>
	List<GameObject> spawnedUnits = new List<GameObject>();

	void Awake()
	{
		var tempDemos = new List<GameObject>();
		var childCount = transform.childCount;
		for (var i = 0; i < childCount; ++i)
		{
			var childGo = transform.GetChild(i).gameObject;
			tempDemos.Add(childGo);
		}
		Demos = tempDemos.ToArray();

		StartCoroutine(autoDestruct());
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftArrow))
			prevButt();
		else if (Input.GetKeyDown(KeyCode.RightArrow))
			nextButt();
		else if (Input.GetKeyDown(KeyCode.Delete))
			clearEffects();

		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
		{
			var hitInfo = new RaycastHit();
			var hit = groundCollider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 9999f);
			if (hit)
			{
				var unit = ClickedUnit();
				// ClickedUnit has already set the copy to (0, templateY, 0), so adding the hit
				// point keeps the template's height above the ground. For example, template y 1
				// and hit (3,0,2) give (3,1,2).
				unit.transform.position = hitInfo.point + unit.transform.position;
			}
		}


	}

	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(5, 20, Screen.width-10, 60));
		GUILayout.BeginHorizontal();
		GUILayout.Label("Effect", GUILayout.Width(50));
		if (GUILayout.Button("<<", GUILayout.Width(25)))
			prevButt();
		GUILayout.Label(Demos[unitPos].name, GUILayout.Width(265));
		if (GUILayout.Button(">>", GUILayout.Width(25)))
			nextButt();
		GUILayout.Space(80);
		var rotateText = CFX_Demo_RotateCamera.rotating ? "Stop rotating" : "Rotate camera";
		if (GUILayout.Button(rotateText))
			CFX_Demo_RotateCamera.rotating = !CFX_Demo_RotateCamera.rotating;

		var autoSpawnText = autoSpawn ? "Stop auto-spawn" : "Start auto-spawn";
		if (GUILayout.Button(autoSpawnText, GUILayout.Width(140)))
		{
			autoSpawn = !autoSpawn;
			if (autoSpawn)
				StartCoroutine("SpawnUnit");
			else
				StopCoroutine("SpawnUnit");
		}
		spawnRate = GUILayout.TextField(spawnRate, 10, GUILayout.Width(42));
		spawnRate = Regex.Replace(spawnRate, @"[^0-9\.]", string.Empty);
		var groundText = groundRenderer.enabled ? "Hide ground" : "Show ground";
		if (GUILayout.Button(groundText, GUILayout.Width(90)))
			groundRenderer.enabled = !groundRenderer.enabled;
		var slowTxt = fastMode ? "Slow motion" : "Normal motion";
		if (GUILayout.Button(slowTxt, GUILayout.Width(100)))
		{
			fastMode = !fastMode;
			// fastMode true slows time to a third of normal speed.
			if (fastMode)
				Time.timeScale = 0.33f;
			else
				Time.timeScale = 1.0f;
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		GUILayout.BeginArea(new Rect(5, 50, Screen.width-10, 60));
		GUILayout.BeginHorizontal();
		GUILayout.Label("Click on the ground for spawning a ");
		GUILayout.FlexibleSpace();
		GUILayout.Label("particle effect.");
		GUILayout.EndHorizontal();
		GUILayout.EndArea();

	}

	GameObject ClickedUnit()
	{
		// The template may be inactive, so the copy and its direct children are activated. Deeper
		// descendants keep their own state.
		GameObject unit = Instantiate(Demos[unitPos]);
		unit.transform.position = new Vector3(0, unit.transform.position.y, 0);
		unit.SetActive(true);
		for(var i_child = 0; i_child < unit.transform.childCount; i_child++)
		{
			var unitGO = unit.transform.GetChild(i_child).gameObject;

			unitGO.SetActive(true);
		}

		var ps = unit.GetComponent<ParticleSystem>();
		// A looping root system would keep emitting, so it gets an auto-stop timer and
		// CFX_AutoDestructShuriken.
		if (ps != null && ps.loop)
		{
			ps.gameObject.AddComponent<CFX_AutoStopLoopedEffect>();
			ps.gameObject.AddComponent<CFX_AutoDestructShuriken>();
		}

		spawnedUnits.Add(unit);

		return unit;
	}

	IEnumerator autoDestruct()
	{
		while (true)
		{
			yield return new WaitForSeconds(5f);

			// Iterating backwards keeps RemoveAt from shifting entries not yet visited.
			for (var i = spawnedUnits.Count - 1; i >= 0; --i)
				if (spawnedUnits[i] == null) spawnedUnits.RemoveAt(i);
		}
		// ReSharper disable once FunctionNeverReturns
	}

	IEnumerator SpawnUnit()
	{
		while (true)
		{
			var clickedUnit = ClickedUnit();

			if (orderedSpawns)
			{
				//Spawn a new effect along the X axis
				clickedUnit.transform.position = transform.position + new Vector3(UnitDefaultY, clickedUnit.transform.position.y, 0);
				UnitDefaultY -= step;
				if (UnitDefaultY < -range)
					UnitDefaultY = range;
			}
			else
			{
				//Spawn a new effect at random places
				clickedUnit.transform.position = transform.position + new Vector3(
					                              Random.Range(-range, range), 0, Random.Range(-range, range)) + new Vector3(
					                              0, clickedUnit.transform.position.y, 0);
			}

			float rate;
			// Polls once per frame until the text parses, so a bad rate pauses spawning instead of
			// ending the coroutine.
			while (!float.TryParse(spawnRate, out rate))
				yield return null;
			yield return new WaitForSeconds(rate);
		}
		// ReSharper disable once FunctionNeverReturns
	}

	void prevButt()
	{
		unitPos--;
		if (unitPos < 0)
			unitPos = Demos.Length-1;
	}

	void nextButt()
	{
		unitPos++;
		if (unitPos >= Demos.Length)
			unitPos = 0;
	}

	void clearEffects()
	{
		// Goes backwards like autoDestruct, and also removes entries that are already null.
		for (var i = spawnedUnits.Count - 1; i >= 0; --i)
		{
			if (spawnedUnits[i] != null)
				Destroy(spawnedUnits[i]);
			spawnedUnits.RemoveAt(i);
		}
	}
}
