using System;

/// <summary>
/// Defines an event object used by the event system.
/// </summary>
public class GMEvent
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GMEvent"/> class.
    /// </summary>
    /// <param name='type'>
    /// The event type.  This string is used to move the event throughout the event system, and contain the central
    /// piece of information for initiating all actions in the game.
    /// </param>
    public GMEvent(string type)
    {
        eventType = type;
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="GMEvent"/> class with some custom data attached.  Data can be
    /// any type of object you wish, but it's up to the calling code to cast it back to the original type.
    /// </summary>
    /// <param name='type'>
    /// The event type.  This string is used to move the event throughout the event system, and contain the central
    /// piece of information for initiating all actions in the game.
    /// </param>
    /// <param name='arg'>
    /// The custom data to attach to the event.
    /// </param>
    public GMEvent(string type, object arg)
    {
        eventType = type;
        eventArgs = new object[1];
        eventArgs[0] = arg;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GMEvent"/> class with some custom data attached.  Data can be
    /// any type of object you wish, but it's up to the calling code to cast it back to the original type.
    /// </summary>
    /// <param name='type'>
    /// The event type.  This string is used to move the event throughout the event system, and contain the central
    /// piece of information for initiating all actions in the game.
    /// </param>
    /// <param name='args'>
    /// The custom data to attach to the event.
    /// </param>
    public GMEvent(string type, object[] args)
    {
        eventType = type;
        eventArgs = args;
    }

    /// <value>
    /// This is the event type.
    /// </value>
    public string EventType
    {
        get {return eventType;}
    }

    /// <value>
    /// This is the event data.
    /// </value>
    public object[] EventArgs
    {
        get {return eventArgs;}
    }
    
    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="GMEvent"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents the current <see cref="GMEvent"/>.
    /// </returns>
    public override string ToString()
    {
		return string.Format("[GMEvent: EventType={0}, EventArgs={1}]", EventType, EventArgs);
    }

    private object[] eventArgs;
    string eventType = string.Empty;
}
