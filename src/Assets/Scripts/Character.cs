/*
 * Holds a character's stat bonuses; the numbered constructor fills speed, hint, bomb and time
 * values from a fixed table and derives the movement bonus from the time bonus.
 */
using UnityEngine;

public class Character : MonoBehaviour {
	public int additionalTime;
	public int additionalMovement;
	public float tailTime;

	public float speed = 0.2f;
	public int hintBlock;
	public int bombSize;

	public int charNumber;
	public Character(){
	}
	/// <summary>
	/// Only numbers 1 to 23 change values; others keep speed 0.2 and zero bonuses. Speed falls 0.02
	/// per four numbers, from 0.18 at 4 to 0.10 at 20.
	/// </summary>
	public Character(int n){
		charNumber = n;
		switch (n) {
		case 1:
			hintBlock = 3; break;
		case 2:
			bombSize = 1; break;
		case 3:
			additionalTime = 4; break;
		case 4:
			speed = 0.18f; break;
		case 5:
			speed = 0.18f;
			hintBlock = 5; break;
		case 6:
			speed = 0.18f;
			bombSize = 1; break;
		case 7:
			speed = 0.18f;
			additionalTime = 8; break;
		case 8:
			speed = 0.16f; break;
		case 9:
			speed = 0.16f;
			hintBlock = 7; break;
		case 10:
			speed = 0.16f;
			bombSize = 1; break;
		case 11:
			speed = 0.16f;
			additionalTime = 12; break;
		case 12:
			speed = 0.14f; break;
		case 13:
			speed = 0.14f;
			hintBlock = 10; break;
		case 14:
			speed = 0.14f;
			bombSize = 1; break;
		case 15:
			speed = 0.14f;
			additionalTime = 16; break;
		case 16:
			speed = 0.12f; break;
		case 17:
			speed = 0.12f;
			hintBlock = 13; break;
		case 18:
			speed = 0.12f;
			bombSize = 2; break;
		case 19:
			speed = 0.12f;
			additionalTime = 20; break;
		case 20:
			speed = 0.10f; break;
		case 21:
			speed = 0.10f;
			hintBlock = 16; break;
		case 22:
			speed = 0.10f;
			bombSize = 2; break;
		case 23:
			speed = 0.10f;
			additionalTime = 24; break;
		}
		// Integer halving: number 3 gives time 4 and movement 2; numbers without a time bonus get
		// 0.
		additionalMovement = additionalTime / 2;
	}
}
