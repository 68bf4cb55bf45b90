namespace Tools
{
    /// <summary>
    /// The answer of every action and data call: whether it worked, a message for the caller, an
    /// optional payload and a kind code (RType).
    /// </summary>
    public class Result
    {
        /// <summary>The empty answer: not done, no message.</summary>
        public static readonly Result NONE = new Result(false, string.Empty);
        public static readonly Result OK = new Result(true, string.Empty);
        public static readonly Result ERR = new Result(false, string.Empty);

        public Result(bool isOK, string description) : this(isOK, description, null, 0) { }

        public Result(bool isOK, string description, object data) : this(isOK, description, data, 0) { }

        public Result(bool isOK, string description, object data, int rType)
        {
            IsOK = isOK;
            Description = description;
            Data = data;
            RType = rType;
        }

        public bool IsOK { get; set; }

        public string Description { get; set; }

        public object Data { get; set; }

        public int RType { get; set; }

        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}", IsOK, RType, Description);
        }
    }
}
