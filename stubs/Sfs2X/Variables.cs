// Stand-in for the SmartFoxServer 2X client API: user and room variables (UserVariable/SFSUserVariable,
// RoomVariable/SFSRoomVariable). Sending a variable whose value is null deletes it.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public class Variable
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        /// <summary>
        /// The value is kept as given with no type check; in the SmartFoxServer 2X API an
        /// unsupported value type throws.
        /// </summary>
        public Variable(string name, object value) { this.Name = name; this.Value = value; }

        public bool IsNull() { return Value == null; }
        public int GetIntValue() { return SFSObject.ToInt(Value); }
        public bool GetBoolValue() { return SFSObject.ToBool(Value); }
        public string GetStringValue() { return SFSObject.ToStr(Value); }
        public ISFSObject GetSFSObjectValue() { return Value as ISFSObject; }
        public ISFSArray GetSFSArrayValue() { return Value as ISFSArray; }
        public override string ToString() { return "[Var: " + Name + ", Value: " + Value + "]"; }

        internal static object Copy(object value) { return SFSObject.Copy(value); }
    }

    public class UserVariable : Variable
    {
        public UserVariable(string name, object value) : base(name, value) { }
    }

    public class SFSUserVariable : UserVariable
    {
        public SFSUserVariable(string name, object value) : base(name, value) { }
    }

    public class RoomVariable : Variable
    {
        public RoomVariable(string name, object value) : base(name, value) { }
    }

    public class SFSRoomVariable : RoomVariable
    {
        public SFSRoomVariable(string name, object value) : base(name, value) { }
    }
}
