/*
 * Declares the handler signatures for the success and failure events that DomMetadataProperty
 * raises.
 */
namespace Talnevan.Search.Managed.Metadata.Dom.Events {
    public delegate void ImportExportCopyOkEventHandler(object sender, ImportExportCopyOkEvenArgs eArgsImpExpCopy);
    public delegate void ImportExportCopyErrorEventHandler(object sender, ImportExportCopyErrorEvenArgs eArgsImpExpCopy);
}
