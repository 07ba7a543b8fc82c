/*
 * Lays out one player's area, scatters picture pieces inside its box collider without overlaps,
 * and scores clicks on them. Pieces are placed with PlaceObject and then grown back toward
 * ScaleFactor with ScaleUp, and both read the zone's collider bounds. The static CORRECTOBJECTS
 * list is shared by every zone. A click on any piece in it flies all of those pieces to the
 * clicked zone's ScoreAnimAnchor and adds a point there. When the clicked piece's tween ends, the
 * pieces are destroyed and RoundFinished is sent upward. A miss costs a point.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using com.seldelix.games.shared.match;
using com.seldelix.games.shared.helper;

public class PlayerZone : MonoBehaviour {
		
	public UILabel					Label;
	public Allignments				Allignment;
	public Transform				ScoreAnimAnchor;
	
	
	/// <summary>
	/// Shared across all zones; it must hold a list before PlaceObject is called with correct set,
	/// and StartRound replaces it each round.
	/// </summary>
	public static List<GameObject> 	CORRECTOBJECTS;		
	
	List<GameObject>  				allObjects = new List<GameObject>();
	
	[HideInInspector]
	public float					CorrectTweenTime;
	
	public float					ScaleFactor;
	
	GameObject	particles;
	
	int 			score;
	public int Score
	{
		get{ return score; }
		set
		{
			// Negative values are ignored, so a miss at 0 (Score -= 1 gives -1) leaves the score
			// and its label at 0.
			if(value >= 0)
			{	
				score = value;
			
				if(Label != null)
				{
					Label.text = score.ToString();
				}
			}
		}
	}
	
	void Start()
	{
		particles = GameObject.Find("CorrectParticles");
	}
	 
	 
	public void ScaleToViewPort(GameConfig config)
	{
		if(Allignment == Allignments.Left)
		{
			// With a 768-wide viewport the left zone sits at x = -192 and its collider is 768/2 -
			// 30 = 354 wide; the score label goes to the viewport's left edge, then 6 units
			// further left in local space.
			transform.localPosition = new Vector3(-config.GameViewPort.width / 4,transform.localPosition.y,transform.localPosition.z);
			
			Transform 	score = transform.FindChild("Score") ;
			Vector3 		scorePos = transform.parent.TransformPoint(new Vector3(-config.GameViewPort.width / 2,1,1));
			
			score.transform.position = new Vector3(scorePos.x, score.transform.position.y, score.transform.position.z);
			
			score.transform.localPosition = score.transform.localPosition - new Vector3(6,0,0);
			
			
			
			((BoxCollider)collider).size = new Vector3(config.GameViewPort.width / 2 - 30, ((BoxCollider)collider).size.y, ((BoxCollider)collider).size.z);
		}
		else if (Allignment == Allignments.Right)
		{
			// xMax equals width when the viewport starts at x = 0, e.g. the default 768 gives x =
			// 192.
			transform.localPosition = new Vector3(config.GameViewPort.xMax / 4,transform.localPosition.y,transform.localPosition.z);
			
			
			Transform 	score = transform.FindChild("Score") ;
			Vector3 		scorePos = transform.parent.TransformPoint(new Vector3(config.GameViewPort.width / 2,1,1));
			
			score.transform.position = new Vector3(scorePos.x, score.transform.position.y, score.transform.position.z);
			
			
			((BoxCollider)collider).size = new Vector3(config.GameViewPort.width / 2 - 30, ((BoxCollider)collider).size.y, ((BoxCollider)collider).size.z);
		}
		else
		{
			transform.localPosition = new Vector3(0,transform.localPosition.y,transform.localPosition.z);
			((BoxCollider)collider).size = new Vector3(config.GameViewPort.width - 30, ((BoxCollider)collider).size.y, ((BoxCollider)collider).size.z);
			
		}
		
		// The zone starts hidden; StartRound activates it.
		gameObject.SetActive(false);
	}
	
	
	public void PlaceObject(GameObject obj, bool correct = false)
	{
		GameObject go = InstatiateAtRandomPos(obj);
		
		if(correct)
			CORRECTOBJECTS.Add(go);
	}
	
	public bool AddModifier(Modifier m)
	{
		// Only pieces without any Modifier qualify, so this method gives a piece at most one;
		// false means every piece already has one or the zone is empty.
		List<GameObject> objList = allObjects.Where(x => x.GetComponent<Modifier>() == null).ToList();
		if(objList.Count == 0)
			return false;
		GameObject go = objList[UnityEngine.Random.Range(0, objList.Count)];
		((Modifier)go.AddComponent(m.GetType())).CopyValues(m);
		return true;
	}
	
	private GameObject InstatiateAtRandomPos(GameObject prefab)
	{
		GameObject 	obj = Instantiate(prefab) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one * ScaleFactor;
		obj.GetComponent<UITexture>().depth = 70;
		
		Vector3 pos;
		int numTries = 0;
		
		do
		{
			// After more than 10 failed placements, it shrinks one random existing piece and the
			// new piece, but not below ScaleFactor/1.5, then tries again. Once the new piece is
			// at that minimum, it keeps the last position.
			if(numTries > 10)
			{
				if(allObjects.Count > 0)
				{
					GameObject painting = allObjects[UnityEngine.Random.Range(0,allObjects.Count)];
					if(painting.transform.localScale.x > ScaleFactor/1.5f)
						painting.transform.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
				}
				
				if(obj.transform.localScale.x > ScaleFactor/1.5f)
						obj.transform.localScale -= new Vector3(0.05f, 0.05f, 0.05f);
				else
						break;
				
				
				numTries = 0;
			}
			
			// Each try picks x and y uniformly inside the zone's collider bounds, and Rotate adds
			// a further 0 to 359 degree turn to the piece's current rotation rather than replacing
			// it.
			pos = new Vector3(UnityEngine.Random.Range(collider.bounds.min.x,collider.bounds.max.x),UnityEngine.Random.Range(collider.bounds.min.y,collider.bounds.max.y),(transform.position.z));
		
			obj.transform.position = pos;
			obj.transform.Rotate(new Vector3(0,0,UnityEngine.Random.Range(0, 360)));
		
			numTries++;
		}
		while(checkForIntersections(obj));
		
		// The click handler is registered only after placement, and the tag lets ClaerZones find
		// and destroy the piece.
		UIEventListener.Get(obj).onClick += PieceClicked;
		allObjects.Add(obj);
		obj.tag = "MatchPiece";
		
		return obj;
	}
	
	bool checkForIntersections(GameObject piece)
	{
		
		
		// True here rejects the placement: the piece must lie inside this zone's bounds as judged
		// by Encapsulates2D.
		if(!collider.bounds.Encapsulates2D(piece.collider.bounds))
		{
			return true;
		}
		
		// Collects colliders from the parent's whole hierarchy, so pieces in sibling zones also
		// block a placement; only the piece itself and this zone's own collider are skipped.
		Collider[] objecsInZone = transform.parent.gameObject.GetComponentsInChildren<Collider>();
		
		foreach(Collider tmp in objecsInZone)
		{
			if (tmp != piece.collider && tmp != collider)
			{
		      	if (piece.collider.bounds.Intersects(tmp.collider.bounds)) 
				{
		       	  	return true;
		        }
			}
		}
		
		return false;
	}
	
	
	void PieceClicked(GameObject go)
	{
		TBLog.LogInfo("Piece Clicked!");
		// Disabling the collider stops the same piece from being clicked again.
		go.collider.enabled = false;
		
		
		if(CORRECTOBJECTS.Contains(go))
		{
			particles.transform.position = new Vector3(go.transform.position.x,go.transform.position.y, go.transform.position.z - 0.1f);
			
			ParticleEmitter[] emitters = particles.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter emitter in emitters)
			{
				emitter.Emit();
			}
			
			// Animates the correct piece of every zone, not just this one, so all copies fly to
			// this zone's anchor.
			foreach(GameObject obj in CORRECTOBJECTS)
			{
				// Over the first half of CorrectTweenTime each grows to 1.3 times the clicked
				// piece's scale, e.g. 0.5 becomes 0.65.
				TweenScale.Begin(obj,CorrectTweenTime / 2,go.transform.localScale * 1.3f);
				
				obj.GetComponent<UITexture>().depth++;
				
				
				// Modifiers are removed so they no longer move the piece while the position and
				// rotation tweens run.
				foreach(Modifier m in obj.GetComponents<Modifier>())
				{
					Destroy(m);
				}
				
				
				
				Vector3  targetPos =  new Vector3(obj.transform.parent.InverseTransformPoint(ScoreAnimAnchor.position).x, obj.transform.parent.InverseTransformPoint(ScoreAnimAnchor.position).y, obj.transform.InverseTransformPoint(go.transform.position).x );
				
				TweenPosition tween = TweenPosition.Begin(obj,CorrectTweenTime , targetPos);
				
				TweenRotation.Begin(obj,CorrectTweenTime,ScoreAnimAnchor.localRotation);
					
				
			
				// Only the clicked piece's tween ends the round, so OnRoundFinished runs once per
				// correct click.
				if(obj == go)
					EventDelegate.Add(tween.onFinished, OnRoundFinished);
					
			}
			
			
			Score += 1;
		}
		else
		{
			Score -= 1;
		}
	}			
	void OnRoundFinished()
	{
		foreach(GameObject tmp in CORRECTOBJECTS)
		{
			Destroy(tmp);
		}
		
		// Calls RoundFinished on components of this object and its ancestors; MatchBoard handles
		// it by advancing the level.
		SendMessageUpwards("RoundFinished");
	}
	
	public static void ClaerZones()
	{
		// Static and scene-wide: destroys every tagged piece, then gives each zone a new empty
		// list so AddModifier and ScaleUp no longer see them.
		GameObject[] pieces = GameObject.FindGameObjectsWithTag("MatchPiece");
		
		foreach(GameObject piece in pieces)
		{
			Destroy(piece);
		}
		
		PlayerZone[] zones = (PlayerZone[]) FindObjectsOfType(typeof(PlayerZone));
		foreach (PlayerZone zone in zones) 
		{
			zone.allObjects = new List<GameObject>();
		}
	}
	
	public void ScaleUp()
	{
		foreach(GameObject go in allObjects)
		{
			// The intersection test runs before each 0.1 step, so growth stops once the scale
			// reaches ScaleFactor or the piece overlaps, and the last step itself is not tested.
			while(go.transform.localScale.x < ScaleFactor && !checkForIntersections(go))
			{
				go.transform.localScale += new Vector3(0.1f, 0.1f, 0.1f);
			}
		}
	}



	
	}
