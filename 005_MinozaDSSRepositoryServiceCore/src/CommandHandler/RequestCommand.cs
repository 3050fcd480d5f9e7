/*
 * Names a request's command attribute can carry. RequestParser matches them case-insensitively,
 * and command_unknown (0) stands for an absent or unmatched name.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal enum RequestCommand
    {
        command_unknown = 0,
        read_user_profile = 1,
        write_user_profile = 2,
        delete_user_profile = 3,
        read_group_profile = 4,
        write_group_profile = 5,
        delete_group_profile = 6,
        list_users = 7,
        list_groups = 8,
        unlock_profile = 9,
        get_updater_repository = 10,
        set_updater_repository = 11,
        set_redirect_rs = 12,
        get_profile_repository = 13,
        set_profile_repository = 14,
        get_rs_state = 15,

        /// <summary>
        /// The dcm_ commands, 16 to 23, repeat several earlier operations for DCM profiles.
        /// </summary>
        dcm_read_user_profile = 16,
        dcm_write_user_profile = 17,
        dcm_delete_user_profile = 18,
        dcm_list_users = 19,
        dcm_get_updater_repository = 20,
        dcm_set_updater_repository = 21,
        dcm_set_redirect_rs = 22,
        dcm_get_rs_state = 23
    }
}
