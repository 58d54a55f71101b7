/*
 * Builds a photo-upload error message in the app's current language and always throws it as an
 * Exception. PreRegisterService calls it to stop registration when an image upload or existence
 * check fails.
 */
using BelveVel.Models;
using System;

namespace BelveVel.Service
{
    public class ErrorHelper
    {
		public ErrorHelper()
		{
		}

        public static void ThrowImageError()
        {
            string message = "";
            // AppData.Language is compared with the Language.Types values: IDR gives Indonesian
            // text, VND gives Vietnamese text, and PHP or any other value gives the English text.
            switch (AppData.Language)
            {
                case (int)Models.Language.Types.IDR:
                    message = "Foto yang anda upload tidak berhasil karena masalah jaringan internet, silahkan tekan tombol 'registrasi' lagi";
                    break;
                case (int)Models.Language.Types.VND:
                    message = "Do mạng Internet của bạn bị lỗi dẫn đến quá trình tải ảnh lên hệ thống thất bại, xin vui lòng ấn lại nút 'ĐĂNG KÝ' một lần nữa";
                    break;
                case (int)Models.Language.Types.PHP:
                    message = "The photo you uploaded may fail due to the internet problems, please press 'sign up' button again.";
                    break;
                default:
                    message = "The photo you uploaded may fail due to the internet problems, please press 'sign up' button again.";
                    break;
            }
            throw new Exception(message);
        }
    }
}
