namespace Enums
{
    //if you like to use more than 1 ban-reason, being non-exclusive, you should make the values here "flags".
    //then you can store them easily as one number in a single int
    public enum ChatBanReasons
    {
        /// <summary>
        /// None is -1, so default(ChatBanReasons), which is 0, is Content rather than None.
        /// </summary>
        None = -1,
        Content = 0,
        Language = 1,
        Harassment = 2,
        Hacking = 3,
        Negativity = 4,
        Spam = 5,
    }

    public enum ChatActions
    {
        /// <summary>
        /// Likewise default(ChatActions) is ban, not None.
        /// </summary>
        None = -1,
        ban = 0,
        shadowBan = 1,
        kick = 2,
    }
}
