/*
 * Relays a want-show-admin signal; the empty default handler lets it fire with no subscribers.
 */
using System;

namespace SelviVio.App.Model.Admin
{
    public static class AdminModel
    {
        public static event Action OnWantShowAdmin = () => {};

        public static void DispatchWantShowAdmin() => OnWantShowAdmin();
    }
}
