// a control that carries an identity (Guid) and a text is App.Shared.IIdentifiedItem; the forms and panels
// name it IContentControl.
global using IContentControl = App.Shared.IIdentifiedItem;
