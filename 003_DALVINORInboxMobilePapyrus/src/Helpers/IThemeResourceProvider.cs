/*
 * Contract for supplying the resource dictionaries of the theme currently in effect.
 */
using Microsoft.Maui.Controls;
using System.Collections.Generic;

namespace DALVINOR.Inbox.Mobile.Papyrus.Helpers;

public interface IThemeResourceProvider
{
    ICollection<ResourceDictionary> GetCurrentRecourceDictionalry();
}
