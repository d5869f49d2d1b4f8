using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Reply to a clan invite; only error code 2 shows a dialog.
    /// </summary>
    public class InviteToClanResponse : Response
    {
        public InviteToClanResponse()
        {
        }

        public override void Execute()
        {
            base.Execute();
            Loggers.Clan.Info("Successfully invited to clan ");
        }

        public override void ExecuteFailed()
        {
            base.ExecuteFailed();

            switch (ErrorCode)
            {
                // Code 2 means the invited player is below level 6, going by the dialog text.
                case 2:
                    ModalDialogue.CreateForceYes("Can not invite player to clan", "The player you are trying to invite to the clan has not reached level 6.");
                    break;
            }
        }
    }
}
