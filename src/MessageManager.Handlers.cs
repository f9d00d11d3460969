/// <summary>
/// The handler kinds a message can ask for; a handler registers under one of them.
/// </summary>
public partial class MessageManager
{
    public interface IOneChoiceMessageHandler : IMessageHandler
    {
    }

    public interface ITwoChoiceMessageHandler : IMessageHandler
    {
    }

    public interface IImageMessageHandler : IMessageHandler
    {
    }
}
