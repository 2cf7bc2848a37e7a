/*
 * Keeps a single user profile row, cached in a static field after the first read, and writes edits
 * to it back through ZenteViaContext.
 */
using System;
using System.Linq;
using AiChat;
using App;
using App.Controls;
using Dialogs;

namespace Chat
{
    /// <summary>
    /// 用户管理
    /// </summary>
    internal class UserRepository
    {
        #region ==【选取项】==

        /// <summary>
        /// Once set, this is returned without reading the database again, so changes stored by
        /// other means are not seen by it.
        /// </summary>
        private static ZenteVia.UserTable currentUser = null;

        /// <summary>
        /// 获取当前用户
        /// </summary>
        /// <returns></returns>
        public static ZenteVia.UserTable GetCurrentUser()
        {
            if (UserRepository.currentUser == null)
            {
                var db = new ZenteViaContext();
                var list = db.UserTable.ToList();
                // When the table is empty, a row is created with the current time and the
                // uppercased value of StringTable.uuf() as its country, then the table is read
                // again.
                if (list.Count == 0)
                {
                    // 当前用户为空，下面创建一个空记录
                    var userInfo = new ZenteVia.UserTable();
                    userInfo.EntryDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
                    userInfo.Country = StringTable.uuf().ToUpper();
                    db.UserTable.Add(userInfo);
                    db.SaveChanges();

                    list = db.UserTable.ToList();
                }

                // The first row read becomes the current user, whatever other rows exist.
                UserRepository.currentUser = list[0];
                db.Dispose();
            }
            return UserRepository.currentUser;
        }

        /// <summary>
        /// 更新用户资料表
        /// </summary>
        /// <param name="user"></param>
        /// <param name="finish"></param>
        public static void SaveUser(ZenteVia.UserTable user, Action finish)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                // Expects a row with user.Id to exist; all its values are overwritten with those
                // of the passed object.
                using (var db = new ZenteViaContext())
                {
                    // 这里更新用户表
                    var userInfo = db.UserTable.SingleOrDefault(o => o.Id == user.Id);

                    // 更新数据
                    db.Entry(userInfo).CurrentValues.SetValues(user);

                    db.SaveChanges();
                }
            }, finish);
        }

        #endregion
    }
}
