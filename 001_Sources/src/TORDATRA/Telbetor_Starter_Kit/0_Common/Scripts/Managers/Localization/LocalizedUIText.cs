/*
 * Binds a UI Text to a localization key and optional format arguments, so ReloadText can refresh
 * the text from LocalizationManager. GetID returns the Text's instance id captured at
 * construction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
  public class LocalizedUIText
  {
    LocalizationKey _key;
    object[] _args;
    Text _text;
    int _idText;

    public LocalizedUIText(LocalizationKey key, object[] args, Text text)
    {
      _key = key;
      _args = args;
      _text = text;
      _idText = text.GetInstanceID();
    }

    public int GetID()
    {
      return _idText;
    }

    public void ReloadText()
    {
      // Unity's null check is also true for a destroyed Text, so stale bindings are skipped.
      if (_text == null)
        return;

      string str = string.Empty;

      if (_args == null)
      {
        str = LocalizationManager.instance.HardGetLocalizedString(_key);
      }
      else
        str = string.Format(LocalizationManager.instance.HardGetLocalizedString(_key), _args);

      if (_text.text != str)
        _text.text = str;
    }
  }
}
