namespace Core.Utility.Messages
{
    public partial class Message
    {
        /// <summary>
        /// MessagingCenter channel that carries a Message to the receivers that show or log it.
        /// </summary>
        public const string KeyMessage = "message";

        /// <summary>
        /// Key in Properties for the value an analytics or trace event is about.
        /// </summary>
        public const string KeyProperty_Name = "Name";
    }
}
