/*
 * Holds one player-versus-player session: its phase, room and opponent ids, both scores and
 * opponent details.
 */
using UnityEngine;



public class NetBattle

{

	public enum PVP_STATE

	{

		OFF,

		JOIN_ROOM,

		BATTLE

	}



	public PVP_STATE STATE;

	public string m_ROOM_id;

	public string m_ENEMY_id;

	public string m_ME_score = string.Empty;

	public string m_ENEMY_score = string.Empty;

	public string m_ENEMY_nick = string.Empty;

	public string m_ENEMY_moreinfo = string.Empty;



	/// <summary>
	/// Clears everything except m_ROOM_id.
	/// </summary>
	public void Init()

	{

		this.STATE = PVP_STATE.OFF;

		this.m_ENEMY_id = null;

		this.m_ME_score = string.Empty;

		this.m_ENEMY_score = string.Empty;

		this.m_ENEMY_nick = string.Empty;

		this.m_ENEMY_moreinfo = string.Empty;

	}

}
