/*
 * Attaches validation to a TextMeshPro input field used for entering a target name. One listener
 * runs on every keystroke and only recolours the field, using the alert colour for an invalid or
 * duplicate name. A second listener runs when editing ends: it shows an error toast, then either
 * stores the text as the last valid name or puts that name back in the field. Both listeners
 * capture the same lastValidName variable, so each registration keeps its own rollback value.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// place, farm等の名前入力時に、監視を行うためのヘルパー
/// </summary>
public class NameInputHelper : MonoBehaviour
{
    /// <summary>
    /// target_nameの入力フィールドに、値が空か、他のplace, farm等と被っていたら、
    /// 最新の有効値を表示し、編集を無効にするリスナーを登録する
    /// </summary>
    public static void AddTargetNameValidationListener(
        TMP_InputField textInputFiled,
        Func<string, bool> isUnique,
        string lastValidName = "")
    {
        // Read once at registration, so valid text can restore the field's original colour after
        // an alert.
        Color initialColor = textInputFiled.GetComponent<ChangeGraphicColor>().active;

        // With the empty default, the field's current text becomes the value to roll back to.
        if (lastValidName.Length == 0)
        {
            lastValidName = textInputFiled.text;
        }

        textInputFiled.onValueChanged.AddListener((string text) =>
        {
            bool validFlg = true;
            // Any non-null return from CheckTargetName counts as an error; unlike the end-edit
            // listener, this one does not check for empty text separately.
            if (Util.CheckTargetName(text) != null)
            {
                validFlg = false;
            }

            // Uniqueness is checked even when the name check has already failed; either failure
            // gives the alert colour.
            if (!isUnique(text))
            {
                validFlg = false;
            }

            textInputFiled.GetComponent<ChangeGraphicColor>().active =
                validFlg ? initialColor : Commons.alertColor;
            textInputFiled.GetComponent<ChangeGraphicColor>().Active();
        });

        textInputFiled.onEndEdit.AddListener((string text) =>
        {
            bool validFlg = true;
            // Empty text is checked first to give its own message, and uniqueness is tested only
            // after the name check passes, so each edit shows at most one toast.
            if (text.Length == 0)
            {
                validFlg = false;
                ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Target name cannot be empty!", 3.0f);
            }
            else
            {
                string errorMessage = Util.CheckTargetName(text);
                if (errorMessage != null)
                {
                    validFlg = false;
                    ToastMessage.Instance.ShowMessage(MessageCategory.Error, errorMessage, 3.0f);
                }
                else if (!isUnique(text))
                {
                    validFlg = false;
                    ToastMessage.Instance.ShowMessage(MessageCategory.Error, "Target name must be unique!", 3.0f);
                }
            }

            if (validFlg)
            {
                // Later failed edits roll back to this accepted text.
                lastValidName = textInputFiled.text;
            }
            else
            {
                // Assigning text raises onValueChanged again, so the colour is checked again for
                // the restored name.
                textInputFiled.text = lastValidName;
            }
        });
    }

    // NameInputHelperで追加したリスナーを削除する
    public static void RemoveTargetNameValidationListener(TMP_InputField field)
    {
        // This removes every listener on both events, including ones that this helper did not add.
        field.onValueChanged.RemoveAllListeners();
        field.onEndEdit.RemoveAllListeners();
    }
}
