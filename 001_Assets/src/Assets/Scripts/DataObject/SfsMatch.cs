using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;

public class SfsConsts
{
	public const string COMMAND = "command";

	public const string SUCCESS = "success";

	public const string NOTIFY = "notify";

	public const string RECONNECT_USER = "reconnectUser";

	public const string GET_PLAYING_INFO = "getPlayingInfo";

	public const string READY = "ready";

	public const string START_GAME = "startGame";

	public const string START_GAME_1 = "startGame1";

	public const string UPDATE_CURRENT_TURN = "updateCurrentTurn";

	public const string UPDATE_ROOM_MASTER = "UpdateRoomMaster";

	public const string UPDATE_RED_PLAYER = "updateRedPlayer";

	public const string MOVE = "move";

	public const string CAPTURE = "capture";

	public const string GAME_OVER = "gameOver";

	public const string JOIN_GAME_ACCESS_DENIED = "joinGameAccessDenied";

	public const string SURRENDER = "surrender";

	public const string DRAW = "draw";

	public const string DRAW_CONFIRM = "drawConfirm";

	public const string CHAT = "chat";

	public const string CHAT_SPECTATOR = "chatSpectator";

	public const string GET_INFO_CHAT_SPECTATOR = "getInfoChatSpectator";

	public const string GET_INFO_CHAT = "getInfoChat";

	public const string CHAT_LOBBY = "chatLobby";

	public const string GET_INFO_CHAT_CLAN = "getInfoChatClan";

	public const string CHAT_CLAN = "chatClan";

	public const string CHANGE_RED_PLAYER = "changeRedPlayer";

	public const string CHANGE_RED_PLAYER_CONFIRM = "changeRedPlayerConfirm";

	public const string ROOM_MASTER_KICK = "roomMasterKick";

	public const string LOSE_KICK = "loseKick";

	public const string KICK_USER = "kickUser";

	public const string SEND_USER_LEAVE_ROOM = "sendUserLeaveRoom";

	public const string GET_LOG_USER_ENTER_EXIT = "getLogUserEnterExit";

	public const string ADMIN_CHANGE_GAME_CONFIG = "adminChangeGameConfig";

	public const string CHECK_CURRENTTURN = "getCurrentTurn";

	public const string GET_GAME_LOG = "getGameLog";

	public const string DELETE_CLAN_ROOM = "deleteClanRoom";

	public const string ADMIN_NOTIFY = "adminNotify";

	public const string REMOVE_BAN_ID = "removeBanId";

	public const string PIN = "pin";
}

public class SfsRoomList
{
	public List<SfsRoom> rooms;

	public SfsRoomList()
	{
		rooms = new List<SfsRoom>();
	}

	public SfsRoomList(List<Sfs2X.Entities.Room> sfsRooms)
	{
		rooms = new List<SfsRoom>();
		for (int i = 0; i < sfsRooms.Count; i++)
		{
			if (sfsRooms[i].ContainsVariable("roomDetails"))
			{
				SfsRoom item = new SfsRoom(sfsRooms[i]);
				rooms.Add(item);
			}
		}
		rooms = rooms.GroupBy((SfsRoom a) => a.room.Id).Select((IGrouping<int, SfsRoom> b) => b.First()).ToList();
	}

	public void Reset()
	{
		if (rooms != null && rooms.Count > 0)
		{
			rooms.Clear();
		}
	}

	public void SortListRoom()
	{
		rooms.Sort((SfsRoom c1, SfsRoom c2) => c1.CompareTo(c2));
	}

	public void SortListRoomTournament()
	{
		rooms.Sort((SfsRoom c1, SfsRoom c2) => c1.CompareToTournament(c2));
	}

	public List<SfsRoom> FindRooms()
	{
		return rooms.FindAll((SfsRoom a) => a.room.UserCount < 2).ToList();
	}

	public List<SfsRoom> FindBetRooms(bool isCoUp, int bet, bool isCoNhanh, int eloMin, int eloMax)
	{
		return rooms.FindAll((SfsRoom a) => a.room.GroupId.Equals("games") && !a.room.IsPasswordProtected && !a.sfsRoomDetail.IsTournamentOrShowMatch() && a.UserCount() < 2 && a.sfsRoomDetail.isCoUp == isCoUp && a.sfsRoomDetail.roomBet <= bet && a.sfsRoomDetail.IsEloOk(eloMin, eloMax) && a.sfsRoomDetail.IsCoNhanh() == isCoNhanh).ToList();
	}

	public List<SfsRoom> FindRankRooms(bool isCoUp, int eloMin, int eloMax)
	{
		return rooms.FindAll((SfsRoom a) => a.room.GroupId.Equals("ranks") && !a.room.IsPasswordProtected && a.sfsRoomDetail.IsEloOk(eloMin, eloMax) && !a.sfsRoomDetail.IsTournamentOrShowMatch() && a.UserCount() < 2 && a.sfsRoomDetail.isCoUp == isCoUp).ToList();
	}

	public List<SfsRoom> FindHotRoomsFull(int eloMin, int eloMax = int.MaxValue)
	{
		List<SfsRoom> list = rooms.FindAll((SfsRoom a) => !a.room.IsPasswordProtected && a.sfsRoomDetail.IsHot(eloMin, eloMax)).ToList();
		list.Sort((SfsRoom c1, SfsRoom c2) => c1.CompareToElo(c2));
		return list;
	}

	public List<SfsRoom> FindBetRooms(bool isCoUp, bool isCoNhanh, string roomName)
	{
		List<SfsRoom> list = rooms.FindAll((SfsRoom a) => a.room.GroupId.Equals("games") && a.room.Name.StartsWith(roomName) && !a.sfsRoomDetail.IsTournamentOrShowMatch() && a.sfsRoomDetail.isCoUp == isCoUp && a.sfsRoomDetail.IsCoNhanh() == isCoNhanh).ToList();
		list.Sort((SfsRoom c1, SfsRoom c2) => c1.CompareTo(c2));
		return list;
	}
}

public class SfsRoom
{
	public Sfs2X.Entities.Room room;

	public SfsRoomDetail sfsRoomDetail;

	public SfsRoom(Sfs2X.Entities.Room room)
	{
		this.room = room;
		sfsRoomDetail = new SfsRoomDetail((SFSObject)((Sfs2X.Entities.Variables.Variable)room.GetVariable("roomDetails")).GetSFSObjectValue(), room.Id);
	}

	public void Reload(Sfs2X.Entities.Room room)
	{
		this.room = room;
		sfsRoomDetail = new SfsRoomDetail((SFSObject)((Sfs2X.Entities.Variables.Variable)room.GetVariable("roomDetails")).GetSFSObjectValue(), room.Id);
	}

	public int UserCount()
	{
		if (sfsRoomDetail != null)
		{
			return sfsRoomDetail.UserCount();
		}
		return room.UserCount;
	}

	public int CompareTo(SfsRoom sfsRoom)
	{
		int result = CompareByIsDefense(sfsRoom);
		if (result == 0)
		{
			result = CompareByIsShowMatch(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByIsTournament(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByTournamentId(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByUserCount(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByRoomBet(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByRoomId(sfsRoom);
		}
		return result;
	}

	public int CompareToTournament(SfsRoom sfsRoom)
	{
		int result = CompareByIsDefense(sfsRoom);
		if (result == 0)
		{
			result = CompareByIsShowMatch(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByIsTournament(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByTournamentId(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByRoomId(sfsRoom);
		}
		return result;
	}

	public int CompareToElo(SfsRoom sfsRoom)
	{
		int result = CompareByIsDefense(sfsRoom);
		if (result == 0)
		{
			result = CompareByIsShowMatch(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByIsTournament(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByTournamentId(sfsRoom);
		}
		if (result == 0)
		{
			result = CompareByElo(sfsRoom);
		}
		return result;
	}

	public int CompareToOnlyElo(SfsRoom sfsRoom)
	{
		return CompareByElo(sfsRoom);
	}

	public int CompareByUserCount(SfsRoom sfsRoom)
	{
		if (room.UserCount < sfsRoom.room.UserCount)
		{
			return -1;
		}
		if (room.UserCount == sfsRoom.room.UserCount)
		{
			return 0;
		}
		return 1;
	}

	public int CompareByRoomBet(SfsRoom sfsRoom)
	{
		if (sfsRoomDetail.roomBet > sfsRoom.sfsRoomDetail.roomBet)
		{
			return -1;
		}
		if (sfsRoomDetail.roomBet == sfsRoom.sfsRoomDetail.roomBet)
		{
			return 0;
		}
		return 1;
	}

	public int CompareByRoomId(SfsRoom sfsRoom)
	{
		if (room.Id > sfsRoom.room.Id)
		{
			return 1;
		}
		if (room.Id == sfsRoom.room.Id)
		{
			return 0;
		}
		return -1;
	}

	public int CompareByIsTournament(SfsRoom sfsRoom)
	{
		if (sfsRoomDetail.isTournament && !sfsRoom.sfsRoomDetail.isTournament)
		{
			return -1;
		}
		if (!sfsRoomDetail.isTournament && sfsRoom.sfsRoomDetail.isTournament)
		{
			return 1;
		}
		return 0;
	}

	public int CompareByTournamentId(SfsRoom sfsRoom)
	{
		if (sfsRoomDetail.tournamentId > sfsRoom.sfsRoomDetail.tournamentId)
		{
			return 1;
		}
		if (sfsRoomDetail.tournamentId == sfsRoom.sfsRoomDetail.tournamentId)
		{
			return 0;
		}
		return -1;
	}

	public int CompareByIsShowMatch(SfsRoom sfsRoom)
	{
		if (sfsRoomDetail.isShowMatch && !sfsRoom.sfsRoomDetail.isShowMatch)
		{
			return -1;
		}
		if (!sfsRoomDetail.isShowMatch && sfsRoom.sfsRoomDetail.isShowMatch)
		{
			return 1;
		}
		return 0;
	}

	public int CompareByIsDefense(SfsRoom sfsRoom)
	{
		if (sfsRoomDetail.isDefense && !sfsRoom.sfsRoomDetail.isDefense)
		{
			return -1;
		}
		if (!sfsRoomDetail.isDefense && sfsRoom.sfsRoomDetail.isDefense)
		{
			return 1;
		}
		return 0;
	}

	public int CompareByElo(SfsRoom sfsRoom)
	{
		int elo = sfsRoomDetail.elo;
		int elo2 = sfsRoom.sfsRoomDetail.elo;
		if (elo > elo2)
		{
			return -1;
		}
		if (elo < elo2)
		{
			return 1;
		}
		return 0;
	}
}

public class SfsRoomSub
{
	public int roomId;

	public int elo;
}

public class SfsRoomDetail
{
	public int roomId;

	public string roomName;

	public string roomPass;

	public string description;

	public int roomBet;

	public int gameTime;

	public int turnTime;

	public int addTime;

	public int overTime;

	public bool isRankMatch;

	public bool isCoUp;

	public string gameState;

	public string tournamentName;

	public bool isTournament;

	public bool isDefense;

	public bool isShowMatch;

	public int tournamentId;

	public int elo;

	public int minElo;

	public int clanId;

	public int clanRoomId;

	public bool isClan;

	public string pinMessage;

	public string[] banIds;

	public string[] removeBanIds;

	public SfsPlayerInfo player1;

	public SfsPlayerInfo player2;

	public SfsRoomDetail()
	{
	}

	public SfsRoomDetail(SFSObject sfo, int roomId)
	{
		this.roomId = roomId;
		if (sfo.ContainsKey("roomName"))
		{
			roomName = sfo.GetUtfString("roomName");
		}
		if (sfo.ContainsKey("roomPass"))
		{
			roomPass = sfo.GetUtfString("roomPass");
		}
		if (sfo.ContainsKey("description"))
		{
			description = sfo.GetUtfString("description");
		}
		if (sfo.ContainsKey("roomBet"))
		{
			roomBet = sfo.GetInt("roomBet");
		}
		if (sfo.ContainsKey("addTime"))
		{
			addTime = sfo.GetInt("addTime");
		}
		if (sfo.ContainsKey("addEndGameTime"))
		{
			overTime = sfo.GetInt("addEndGameTime");
		}
		if (sfo.ContainsKey("gameTime"))
		{
			gameTime = sfo.GetInt("gameTime");
		}
		if (sfo.ContainsKey("turnTime"))
		{
			turnTime = sfo.GetInt("turnTime");
		}
		if (sfo.ContainsKey("isRankMatch"))
		{
			isRankMatch = sfo.GetBool("isRankMatch");
		}
		if (sfo.ContainsKey("gameState"))
		{
			gameState = sfo.GetUtfString("gameState");
		}
		if (sfo.ContainsKey("isCoUp"))
		{
			isCoUp = sfo.GetBool("isCoUp");
		}
		if (sfo.ContainsKey("isShowMatch"))
		{
			isShowMatch = sfo.GetBool("isShowMatch");
		}
		if (sfo.ContainsKey("isTournament"))
		{
			isTournament = sfo.GetBool("isTournament");
		}
		if (sfo.ContainsKey("isDefense"))
		{
			isDefense = sfo.GetBool("isDefense");
		}
		if (sfo.ContainsKey("tournamentId"))
		{
			tournamentId = sfo.GetInt("tournamentId");
		}
		if (sfo.ContainsKey("tournamentName"))
		{
			tournamentName = sfo.GetUtfString("tournamentName");
		}
		if (sfo.ContainsKey("player1"))
		{
			player1 = new SfsPlayerInfo((SFSObject)sfo.GetSFSObject("player1"));
		}
		else
		{
			player1 = null;
		}
		if (sfo.ContainsKey("player2"))
		{
			player2 = new SfsPlayerInfo((SFSObject)sfo.GetSFSObject("player2"));
		}
		else
		{
			player2 = null;
		}
		if (sfo.ContainsKey("elo"))
		{
			elo = sfo.GetInt("elo");
		}
		if (sfo.ContainsKey("minElo"))
		{
			minElo = sfo.GetInt("minElo");
		}
		if (sfo.ContainsKey("isClan"))
		{
			isClan = sfo.GetBool("isClan");
		}
		if (sfo.ContainsKey("clanId"))
		{
			clanId = sfo.GetInt("clanId");
		}
		if (sfo.ContainsKey("clanRoomId"))
		{
			clanRoomId = sfo.GetInt("clanRoomId");
		}
		if (sfo.ContainsKey("banIds"))
		{
			banIds = sfo.GetUtfStringArray("banIds");
		}
		if (sfo.ContainsKey("removeBanIds"))
		{
			removeBanIds = sfo.GetUtfStringArray("removeBanIds");
		}
		if (sfo.ContainsKey("pinMessage"))
		{
			pinMessage = sfo.GetUtfString("pinMessage");
		}
	}

	public bool IsHavePlayer(string userId)
	{
		if (player1 != null && player1.userName.Equals(userId))
		{
			return true;
		}
		if (player2 != null && player2.userName.Equals(userId))
		{
			return true;
		}
		return false;
	}

	public bool AllowJoinRoom(string userId)
	{
		if (isDefense && IsBanId(userId))
		{
			return false;
		}
		return IsHavePlayer(userId) || player1 == null || player2 == null;
	}

	public SfsPlayerInfo GetPlayerById(string userId)
	{
		if (player1 != null && player1.userName.Equals(userId))
		{
			return player1;
		}
		if (player2 != null && player2.userName.Equals(userId))
		{
			return player2;
		}
		return null;
	}

	public int UserCount()
	{
		int num = 0;
		if (player1 != null && !string.IsNullOrEmpty(player1.userName))
		{
			num++;
		}
		if (player2 != null && !string.IsNullOrEmpty(player2.userName))
		{
			num++;
		}
		return num;
	}

	public bool IsFull()
	{
		return UserCount() >= 2;
	}

	public bool IsFullReal()
	{
		if (player1 == null || string.IsNullOrEmpty(player1.userName) || string.IsNullOrEmpty(player1.avatar) || player1.avatar.Equals("none"))
		{
			return false;
		}
		if (player2 == null || string.IsNullOrEmpty(player2.userName) || string.IsNullOrEmpty(player2.avatar) || player2.avatar.Equals("none"))
		{
			return false;
		}
		return true;
	}

	public bool IsBanId(string id)
	{
		if (banIds == null || banIds.Length == 0 || !banIds.Contains(id))
		{
			return false;
		}
		return true;
	}

	public bool IsRemoveBanId(string id)
	{
		if (removeBanIds == null || removeBanIds.Length == 0 || !removeBanIds.Contains(id))
		{
			return false;
		}
		return true;
	}

	public bool IsSpecialRoom(bool isMaster)
	{
		if (isTournament)
		{
			return true;
		}
		if (isMaster)
		{
			return false;
		}
		if (isRankMatch)
		{
			return false;
		}
		if (overTime > 0)
		{
			return true;
		}
		if (roomBet > 40000)
		{
			return true;
		}
		SGameConfig gameConfig = DatabaseManager._gameConfig;
		if (gameTime == gameConfig.coChamGameTime && turnTime == gameConfig.coChamTurnTime && addTime == gameConfig.coChamAddTime)
		{
			return false;
		}
		if (gameTime == gameConfig.coNhanhGameTime && turnTime == gameConfig.coNhanhTurnTime && addTime == gameConfig.coNhanhAddTime)
		{
			return false;
		}
		return true;
	}

	public bool IsCoNhanh()
	{
		if (turnTime < 120 || gameTime <= 300)
		{
			return true;
		}
		return false;
	}

	public bool IsTournamentOrShowMatch()
	{
		if (!isTournament)
		{
			return isShowMatch;
		}
		return true;
	}

	public bool IsEloOk(int eloMin, int eloMax)
	{
		if (elo >= eloMin)
		{
			return elo <= eloMax;
		}
		return false;
	}

	public bool IsHot(int eloMin, int eloMax)
	{
		if (isDefense || isShowMatch)
		{
			return true;
		}
		if (IsFull() && IsEloOk(eloMin, eloMax))
		{
			return true;
		}
		return false;
	}

	public int GetPlayerElo(bool isUp)
	{
		if (player1 != null)
		{
			if (!isUp)
			{
				return player1.eloCoNgua;
			}
			return player1.eloCoUp;
		}
		if (player2 != null)
		{
			if (!isUp)
			{
				return player2.eloCoNgua;
			}
			return player2.eloCoUp;
		}
		return 0;
	}
}

public class SfsPlayerInfo
{
	public string userName;

	public string displayName;

	public string avatar;

	public string border;

	public string vipPoint;

	public string sex;

	public long money;

	public int vipIndex;

	public int device;

	public int eloCoNgua;

	public int eloCoUp;

	public int gameTime;

	public int lose;

	public int win;

	public int draw;

	public int userVip;

	public SfsPlayerInfo()
	{
	}

	public SfsPlayerInfo(SFSObject sfo)
	{
		LoadData(sfo);
	}

	public void LoadData(SFSObject sfo)
	{
		if (sfo.ContainsKey("userName"))
		{
			userName = sfo.GetUtfString("userName");
		}
		if (sfo.ContainsKey("displayName"))
		{
			displayName = sfo.GetUtfString("displayName");
		}
		if (sfo.ContainsKey("avatar"))
		{
			avatar = sfo.GetUtfString("avatar");
		}
		if (sfo.ContainsKey("border"))
		{
			border = sfo.GetUtfString("border");
		}
		if (sfo.ContainsKey("vipPoint"))
		{
			vipPoint = sfo.GetUtfString("vipPoint");
		}
		if (sfo.ContainsKey("userVip"))
		{
			userVip = sfo.GetInt("userVip");
		}
		if (sfo.ContainsKey("money"))
		{
			money = sfo.GetLong("money");
		}
		if (sfo.ContainsKey("sex"))
		{
			sex = sfo.GetUtfString("sex");
		}
		if (sfo.ContainsKey("vipIndex"))
		{
			vipIndex = sfo.GetInt("vipIndex");
		}
		if (sfo.ContainsKey("device"))
		{
			device = sfo.GetInt("device");
		}
		if (sfo.ContainsKey("elo"))
		{
			eloCoNgua = sfo.GetInt("elo");
		}
		if (sfo.ContainsKey("eloUp"))
		{
			eloCoUp = sfo.GetInt("eloUp");
		}
		else
		{
			eloCoUp = eloCoNgua;
		}
		if (sfo.ContainsKey("gameTime"))
		{
			gameTime = sfo.GetInt("gameTime");
		}
		if (!sfo.ContainsKey("mathInfo"))
		{
			return;
		}
		ISFSObject matchInfo = sfo.GetSFSObject("mathInfo");
		if (matchInfo != null)
		{
			if (matchInfo.ContainsKey("lose"))
			{
				lose = matchInfo.GetInt("lose");
			}
			if (matchInfo.ContainsKey("win"))
			{
				win = matchInfo.GetInt("win");
			}
			if (matchInfo.ContainsKey("draw"))
			{
				draw = matchInfo.GetInt("draw");
			}
		}
	}

	public float GetScore()
	{
		return (float)win + (float)draw * 0.5f;
	}

	public bool IsVip()
	{
		return userVip == 1;
	}
}

public class SfsPlayerAdd
{
	public string userName;

	public string displayName;

	public int gameTime;

	public long money;

	public long moneyAdd;

	public long elo;

	public long eloAdd;

	public SfsPlayerAdd()
	{
	}

	public SfsPlayerAdd(SFSObject sfo)
	{
		LoadData(sfo);
	}

	public void LoadData(SFSObject sfo)
	{
		if (sfo.ContainsKey("userName"))
		{
			userName = sfo.GetUtfString("userName");
		}
		if (sfo.ContainsKey("displayName"))
		{
			displayName = sfo.GetUtfString("displayName");
		}
		if (sfo.ContainsKey("gameTime"))
		{
			gameTime = sfo.GetInt("gameTime");
		}
		if (sfo.ContainsKey("money"))
		{
			money = long.Parse(sfo.GetUtfString("money"));
		}
		if (sfo.ContainsKey("moneyAdd"))
		{
			moneyAdd = long.Parse(sfo.GetUtfString("moneyAdd"));
		}
		if (sfo.ContainsKey("elo"))
		{
			elo = long.Parse(sfo.GetUtfString("elo"));
		}
		if (sfo.ContainsKey("eloAdd"))
		{
			eloAdd = long.Parse(sfo.GetUtfString("eloAdd"));
		}
	}
}

public class SfsGameOver
{
	public string winner;

	public string winType;

	public string vanId;

	public SfsGameDetail gameDetails;

	public List<SfsPlayerAdd> userList;

	public SfsGameOver()
	{
	}

	public SfsGameOver(SFSObject sfo)
	{
		LoadData(sfo);
	}

	public void LoadData(SFSObject sfo)
	{
		userList = new List<SfsPlayerAdd>();
		if (sfo.ContainsKey("userList"))
		{
			ISFSArray userArray = sfo.GetSFSArray("userList");
			for (int i = 0; i < userArray.Count; i++)
			{
				userList.Add(new SfsPlayerAdd((SFSObject)userArray.GetSFSObject(i)));
			}
		}
		if (sfo.ContainsKey("gameDetails"))
		{
			gameDetails = new SfsGameDetail((SFSObject)sfo.GetSFSObject("gameDetails"));
		}
		if (sfo.ContainsKey("winner"))
		{
			winner = sfo.GetUtfString("winner");
		}
		if (sfo.ContainsKey("winType"))
		{
			winType = sfo.GetUtfString("winType");
		}
		if (sfo.ContainsKey("vanId"))
		{
			vanId = sfo.GetUtfString("vanId");
		}
	}

	public SfsPlayerAdd FindPlayerById(string id)
	{
		return userList.FirstOrDefault((SfsPlayerAdd a) => a.userName.Equals(id));
	}
}

public class SfsGameDetail
{
	public SfsBoardDetail boardDetails;

	public SfsMove lastMove;

	public List<SfsPlayerInfo> playerList;

	public string gameState;

	public string currentTurn;

	public int gameTime;

	public int turnTime;

	public SfsGameDetail()
	{
	}

	public SfsGameDetail(SFSObject sfo)
	{
		LoadData(sfo);
	}

	public SfsGameDetail(DGameLogGameDetail detail)
	{
		boardDetails = new SfsBoardDetail(detail);
	}

	public void LoadData(SFSObject sfo)
	{
		if (sfo.ContainsKey("boardDetails"))
		{
			boardDetails = new SfsBoardDetail((SFSObject)sfo.GetSFSObject("boardDetails"));
		}
		if (sfo.ContainsKey("lastMove"))
		{
			lastMove = new SfsMove((SFSObject)sfo.GetSFSObject("lastMove"));
		}
		if (sfo.ContainsKey("gameState"))
		{
			gameState = sfo.GetUtfString("gameState");
		}
		if (sfo.ContainsKey("currentTurn"))
		{
			currentTurn = sfo.GetUtfString("currentTurn");
		}
		if (sfo.ContainsKey("gameTime"))
		{
			gameTime = sfo.GetInt("gameTime");
		}
		if (sfo.ContainsKey("turnTime"))
		{
			turnTime = sfo.GetInt("turnTime");
		}
		playerList = new List<SfsPlayerInfo>();
		if (sfo.ContainsKey("playerList"))
		{
			ISFSArray playerArray = sfo.GetSFSArray("playerList");
			for (int i = 0; i < playerArray.Count; i++)
			{
				playerList.Add(new SfsPlayerInfo((SFSObject)playerArray.GetSFSObject(i)));
			}
		}
	}

	public SfsPlayerInfo GetPlayerById(string uid)
	{
		return playerList.FirstOrDefault((SfsPlayerInfo a) => a.userName.Equals(uid));
	}
}

public class SfsBoardDetail
{
	public List<SfsPiece> pieces;

	public List<SfsPiece> redCapture;

	public List<SfsPiece> blackCapture;

	public bool isRedTurn;

	public int moveCount;

	public SfsBoardDetail()
	{
	}

	public SfsBoardDetail(SFSObject sfo)
	{
		LoadData(sfo);
	}

	public SfsBoardDetail(DGameLogGameDetail detail)
	{
		pieces = new List<SfsPiece>();
		redCapture = new List<SfsPiece>();
		blackCapture = new List<SfsPiece>();
		detail.pieces.ForEach(delegate(DGameLogChess a)
		{
			pieces.Add(new SfsPiece(a));
		});
		detail.redCapture.ForEach(delegate(DGameLogChess a)
		{
			redCapture.Add(new SfsPiece(a));
		});
		detail.blackCapture.ForEach(delegate(DGameLogChess a)
		{
			blackCapture.Add(new SfsPiece(a));
		});
	}

	public void LoadData(SFSObject sfo)
	{
		pieces = new List<SfsPiece>();
		redCapture = new List<SfsPiece>();
		blackCapture = new List<SfsPiece>();
		if (sfo.ContainsKey("pieces"))
		{
			ISFSArray pieceArray = sfo.GetSFSArray("pieces");
			for (int i = 0; i < pieceArray.Count; i++)
			{
				pieces.Add(new SfsPiece((SFSObject)pieceArray.GetSFSObject(i)));
			}
		}
		if (sfo.ContainsKey("redCapture"))
		{
			ISFSArray redCaptureArray = sfo.GetSFSArray("redCapture");
			for (int j = 0; j < redCaptureArray.Count; j++)
			{
				redCapture.Add(new SfsPiece((SFSObject)redCaptureArray.GetSFSObject(j)));
			}
		}
		if (sfo.ContainsKey("blackCapture"))
		{
			ISFSArray blackCaptureArray = sfo.GetSFSArray("blackCapture");
			for (int k = 0; k < blackCaptureArray.Count; k++)
			{
				blackCapture.Add(new SfsPiece((SFSObject)blackCaptureArray.GetSFSObject(k)));
			}
		}
		if (sfo.ContainsKey("isRedTurn"))
		{
			isRedTurn = sfo.GetBool("isRedTurn");
		}
		if (sfo.ContainsKey("moveCount"))
		{
			moveCount = sfo.GetInt("moveCount");
		}
	}

	public SfsPiece GetPiece(int col, int row)
	{
		return pieces.FirstOrDefault((SfsPiece a) => a.col == col && a.row == row);
	}

	public void RemovePiece(SfsPiece piece)
	{
		pieces.Remove(piece);
	}

	public void AddBooty(SfsPiece piece)
	{
		if (piece.isRed)
		{
			redCapture.Add(piece);
		}
		else
		{
			blackCapture.Add(piece);
		}
	}
}
