/*
 * Enumerates eight user event kinds with implicit values 0 to 7, FirstAccess first and
 * NewProfilePhotoPost last.
 */
namespace ElneRen.Entities
{
    public enum TipoEventiUser
    {
        FirstAccess,
        ChangeUserName,
        ChangeUserPhoto,
        NewPublicTextPost,
        ReplyPublicTextPost,
        NewProfileTextPost,
        NewPublicPhotoPost,
        NewProfilePhotoPost
    }
}
