/*
 * Describes a cloud save mismatch popup: the type picks which dialog is built, and the mismatch
 * travels with it for that dialog to read.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;
using BrataRen.Framework.Services.SocialNetwork.Facebook;

public class CloudSaveMismatchPopupDefinition : ModalDialogDefinition
{
    public enum Type
    {
        SAVE_FOUND,
        LOCAL_CHOICE
    }

    public readonly GGCloudSaveMismatch Mismatch;

    public CloudSaveMismatchPopupDefinition(Type type, GGCloudSaveMismatch mismatch)
        : base(type == Type.SAVE_FOUND ? "ModalCloudSaveFound" : "ModalCloudLocalChoice")
    {
        Mismatch = mismatch;
    }
}
