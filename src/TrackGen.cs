/*
 * Builds an endless track by chaining prefab pieces, each placed at the ExitHandle child of the
 * one before. Start lays six pieces, and FixedUpdate adds one whenever the player comes within 110
 * ground-plane units of the last exit. Placed pieces sit in a queue capped at 200, and the oldest
 * is destroyed first. Once the last exit lies more than 150 units from the origin, its heading can
 * force a curve piece.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrackGen : MonoBehaviour
{
		public GameObject[] trackPieces;

		public GameObject SX_curve;
		public GameObject DX_curve;
		
		public GameObject startLeft;
		public GameObject startRight;
		
		public GameObject player;
		private GameObject prev;
		
		private Queue placedPieces;
		private int pieceLimit = 200;
		private ObscuredFloat maxDistance = 150.0f;
	
	void Start()
	{
		placedPieces = new Queue (pieceLimit);
		// Fixes the physics step at 1/60 s; CarDrive's per-step turns and pushes are tuned against
		// this rate.
		Time.fixedDeltaTime = 0.016666668f;
		
		if (trackPieces.Length == 0)
				{
						Debug.Log ("NO TRACK PIECES ADDED!");
						return;
				}
				
				for (int i = 0; i < 6; i++) 
				{
						SpawnPiece ();
				}
	}
		
		void FixedUpdate()
		{
				if(player != null && prev != null)
				{
						Vector2 playerXZ = new Vector2(player.transform.position.x, player.transform.position.z);
						Vector2 prevXZ = new Vector2(prev.transform.position.x, prev.transform.position.z);
						
						if(Vector2.Distance(playerXZ, prevXZ) < 110)
						{
								SpawnPiece(); 
						}
				}
				else 
				{
						for (int i = 0; i < 6; i++) 
						{
								SpawnPiece ();
						}
				}
		}
		
		public void Cheat()
		{
				Debug.Log("SORRY, NO CHEATING IN THE FINAL VERSION!");
		}
		
		/// <summary>
		/// prev belongs to a destroyed child, so once destruction completes it compares equal to
		/// null and FixedUpdate lays six fresh pieces from a start piece.
		/// </summary>
		public void Reset()
		{
				foreach(Transform child in transform)
				{
						Destroy(child.gameObject);	
				}
				placedPieces.Clear();
		}
		
		private void SpawnPiece()
		{
				GameObject pieceToPlace = trackPieces[Random.Range(0, trackPieces.Length)];
				
				if(prev != null)
				{
						Vector3 spawnPos = new Vector3(prev.transform.position.x, 0, prev.transform.position.z);
						
						// The signed angle between the outward direction from the origin and the
						// exit's right axis takes its sign from the cross product's y. Above 45 it
						// forces SX_curve, below -45 it forces DX_curve, and otherwise the random
						// pick stands.
						if(Vector3.Distance(Vector3.zero, spawnPos) > maxDistance)
						{
								Vector3 dir = spawnPos - Vector3.zero;
								Vector3 forward =  prev.transform.right;
								
								float angle = Vector3.Angle(dir, forward);
								Vector3 cross = Vector3.Cross(dir, forward);
								
								float signedAngle =  angle * Mathf.Sign(cross.y);
								
								if(signedAngle > 45)
								{
										pieceToPlace = SX_curve;
								}
								else if(signedAngle < -45)
								{
										pieceToPlace = DX_curve;
								}
						}
						
						pieceToPlace = (GameObject) Instantiate(pieceToPlace, prev.transform.position, prev.transform.rotation);
				}
				else 
				{
						// The first piece is startLeft or startRight with equal chance, placed at
						// the generator itself.
						if(Random.Range(0, 2) == 0)
						{
								pieceToPlace = (GameObject)Instantiate(startLeft, transform.position, transform.rotation);				
						}
						else 
						{
								pieceToPlace = (GameObject)Instantiate(startRight, transform.position, transform.rotation);				
						}
				}
				
				// Each placed piece is nudged 0.1 along its right axis and 0.025 down from the
				// exit point.
				pieceToPlace.transform.position += pieceToPlace.transform.right * 0.1f;
				pieceToPlace.transform.position -= pieceToPlace.transform.up * 0.025f;
				
				pieceToPlace.transform.parent = transform;   
				// Set right after instantiation, so TrackMaterial's Start already has the player.
				pieceToPlace.GetComponent<TrackMaterial>().car = player;
				
				placedPieces.Enqueue(pieceToPlace);
				
				// If a piece has no ExitHandle child, prev keeps pointing at the earlier exit.
				foreach(Transform child in pieceToPlace.transform)
				{
						if(child.name == "ExitHandle") 
						{
								prev = child.gameObject;
								break;
						}
				}
				
				if(placedPieces.Count > pieceLimit)
				{
						Destroy((GameObject)placedPieces.Dequeue());
				}
		}
}
