/*
 * Contract requiring one parameterless LocalizeText method; each implementer decides what it
 * updates.
 */
using FirmwareUpdate.Resources;


namespace FirmwareUpdate.Interfaces
{
    public interface ILocalizeText
    {
        void LocalizeText();
    }
}
