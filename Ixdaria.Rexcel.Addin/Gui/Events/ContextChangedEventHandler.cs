/*
 * Handler signature that receives the sender and a Context when a context changes.
 */
using Ixdaria.Rexcel.Addin.Gui.Components.Library;

public delegate void ContextChangedEventHandler(object sender, Context context);
