using Sfs2X.Entities;
using Sfs2X.Util;
using Sfs2X.Entities.Data;

public class GameData
{
    public bool isMaster;
    public bool isRed;
}
