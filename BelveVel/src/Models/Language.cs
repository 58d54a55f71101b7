/*
 * Translates UI strings by key. GetString looks first in the server-supplied AppData.LangObjects,
 * then in a small built-in table chosen by AppData.Language, and otherwise returns the key
 * unchanged. When LangObjects is null or empty, the built-in table is skipped as well and the key
 * itself comes back. LocalLang builds a new list on each call for the three Types values, covering
 * phone-number change screens; any other language value yields an empty list. The remaining
 * properties wrap GetString with fixed keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelveVel.Models
{
    /// <summary>
    /// One translation pair: lookup key and displayed value.
    /// </summary>
    public class LangObject
    {
        public string key { get; set; }
        public string value { get; set; }
    }

    public static class Language
    {
        public static string GetString(string key)
        {
            if (AppData.LangObjects == null || AppData.LangObjects.Count == 0) return key;

            // DefaultIfEmpty().First() returns the first match or null; with duplicate keys the
            // earliest entry wins.
            var langObject = AppData.LangObjects.Where(w => w.key == key).DefaultIfEmpty().First();

            if (langObject != null)
            {
                // The stored value is returned as is, even when it is null or empty.
                return langObject.value;
            }

            // Reached only when the server list has entries but lacks this key; the local table is
            // rebuilt for this lookup.
            var langObject2 = LocalLang().Where(w => w.key == key).DefaultIfEmpty().First();

            if (langObject2 != null)
            {
                return langObject2.value;
            }

            return key;

        }

        public static List<LangObject> LocalLang()
        {
            List<LangObject> langObjects = new List<LangObject>();

            // AppData.Language holds the integer value of a Types member.
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                langObjects.Add(new LangObject() { key = "更改電話號碼", value = "Ganti nomor HP" });
                langObjects.Add(new LangObject() { key = "ARC", value = "No. ARC" });
                langObjects.Add(new LangObject() { key = "密碼", value = "Kata sandi" });
                langObjects.Add(new LangObject() { key = "舊電話號碼", value = "No HP lama" });
                langObjects.Add(new LangObject() { key = "新電話號碼", value = "No HP baru" });
                langObjects.Add(new LangObject() { key = "輸入", value = "Masukkan" });
                langObjects.Add(new LangObject() { key = "更新電話號碼成功", value = "Pergantian no Hp berhasil" });

                langObjects.Add(new LangObject() { key = "請輸入居留證", value = "Masukkan no ARC" });
                langObjects.Add(new LangObject() { key = "請輸入密碼", value = "Masukkan kata sandi" });
                langObjects.Add(new LangObject() { key = "請輸入舊門號", value = "Masukkan no HP lama" });
                langObjects.Add(new LangObject() { key = "請輸入新門號", value = "Masukkan no HP baru" });
            }

            if (AppData.Language == (int)Models.Language.Types.VND)
            {
                langObjects.Add(new LangObject() { key = "更改電話號碼", value = "THAY ĐỔI SỐ ĐIỆN THOẠI" });
                langObjects.Add(new LangObject() { key = "ARC", value = "Số thẻ cư trú" });
                langObjects.Add(new LangObject() { key = "密碼", value = "Mật khẩu" });
                langObjects.Add(new LangObject() { key = "舊電話號碼", value = "Số điện thoại cũ" });
                langObjects.Add(new LangObject() { key = "新電話號碼", value = "Số điện thoại mới" });
                langObjects.Add(new LangObject() { key = "輸入", value = "THAY ĐỔI SỐ ĐIỆN THOẠI" });
                langObjects.Add(new LangObject() { key = "更新電話號碼成功", value = "Chúc mừng bạn đã thay đổi số điện thoại mới thành công" });

                langObjects.Add(new LangObject() { key = "請輸入居留證", value = "Xin nhập số thẻ cư trú" });
                langObjects.Add(new LangObject() { key = "請輸入密碼", value = "Xin nhập mật khẩu" });
                langObjects.Add(new LangObject() { key = "請輸入舊門號", value = "Xin nhập số điện thoại cũ" });
                langObjects.Add(new LangObject() { key = "請輸入新門號", value = "Xin nhập số điện thoại mới" });
            }

            if (AppData.Language == (int)Models.Language.Types.PHP)
            {
                langObjects.Add(new LangObject() { key = "更改電話號碼", value = "Change Phone No." });
                langObjects.Add(new LangObject() { key = "ARC", value = "ARC No." });
                langObjects.Add(new LangObject() { key = "密碼", value = "Password" });
                langObjects.Add(new LangObject() { key = "舊電話號碼", value = "Old phone no." });
                langObjects.Add(new LangObject() { key = "新電話號碼", value = "New phone no." });
                langObjects.Add(new LangObject() { key = "輸入", value = "Confirm" });
                langObjects.Add(new LangObject() { key = "更新電話號碼成功", value = "Cellphone number updated sucessfully" });

                langObjects.Add(new LangObject() { key = "請輸入居留證", value = "Please input ARC NO." });
                langObjects.Add(new LangObject() { key = "請輸入密碼", value = "Please input password" });
                langObjects.Add(new LangObject() { key = "請輸入舊門號", value = "Please input old phone" });
                langObjects.Add(new LangObject() { key = "請輸入新門號", value = "Please input new phone" });
            }
            return langObjects;
        }

        public static string Warning
        {
            get
            {
                // Falls back to returning "1" itself when no translation exists.
                return GetString("1");
            }
        }

        public static string Ok
        {
            get
            {
                return GetString("3");
            }
        }

        /// <summary>
        /// These integer values are what AppData.Language is compared against in LocalLang.
        /// </summary>
        public enum Types { IDR = 1, VND = 2, PHP = 3 }

        public static string Yes => GetString("Yes");
        public static string No => GetString("No");
        public static string LogoutPaymentWarning => GetString("LogoutPaymentWarning");
    }
}
