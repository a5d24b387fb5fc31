// Stand-in for SmartFoxServer 2X's C# client (Sfs2X): Room, User and Buddy variables.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public class Variable
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public Variable(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public int GetIntValue() { return (int)Value; }
        public string GetStringValue() { return (string)Value; }
        public ISFSObject GetSFSObjectValue() { return (ISFSObject)Value; }
    }

    public class RoomVariable : Variable
    {
        public RoomVariable(string name, object value) : base(name, value) { }
    }

    public class SFSRoomVariable : RoomVariable
    {
        public bool IsPrivate;
        public bool IsPersistent;

        public SFSRoomVariable(string name, object value) : base(name, value) { }
    }

    public class UserVariable : Variable
    {
        public UserVariable(string name, object value) : base(name, value) { }
    }

    public class SFSUserVariable : UserVariable
    {
        public SFSUserVariable(string name, object value) : base(name, value) { }
    }

    public class SFSBuddyVariable : Variable
    {
        public SFSBuddyVariable(string name, object value) : base(name, value) { }
    }
}
