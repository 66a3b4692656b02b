using System;
using System.Collections;
using DraroLio.tgpdfsign.config;
using DraroLio.zalbenix.util;

namespace DraroLio.tgpdfsign.param
{
    /// <summary>
    /// The signParams of CloudSign and CloudApprove, read from their JSON text:
    /// {"signType":1,"cert":{"mobile":..,"userPwd":..,"authType":..},
    ///  "file":{"fileName":..,"posPage":"1","posX":100,"posY":100},"seal":{"sealType":0,"image":..}}.
    /// cert and file are required; seal is optional.
    /// </summary>
    class ParamSign
    {
        public class SignCert
        {
            public string Mobile { get; set; }
            public string UserPwd { get; set; }
            public string AuthType { get; set; }
        }

        public class SignFile
        {
            public string FileName { get; set; }
            public string PosPage { get; set; }
            public float PosX { get; set; }
            public float PosY { get; set; }
        }

        public class SignSeal
        {
            public int SealType { get; set; }
            public string Image { get; set; }
        }

        public int SignType { get; set; }
        public SignCert Cert { get; set; }
        public SignFile File { get; set; }
        public SignSeal Seal { get; set; }

        public ParamSign()
        {
            SignType = 1;
        }

        private int LoadCert(Hashtable cert)
        {
            if (cert == null)
            {
                return 1;
            }
            Cert = new SignCert();
            Cert.Mobile = Convert.ToString(cert["mobile"]);
            Cert.UserPwd = Convert.ToString(cert["userPwd"]);
            Cert.AuthType = Convert.ToString(cert["authType"]);
            return StringUtil.IsNull(Cert.Mobile) ? 2 : 0;
        }

        private int LoadFile(Hashtable file)
        {
            if (file == null)
            {
                return 1;
            }
            File = new SignFile();
            File.FileName = Convert.ToString(file["fileName"]);
            File.PosPage = file["posPage"] == null ? "1" : Convert.ToString(file["posPage"]);
            File.PosX = Convert.ToSingle(file["posX"]);
            File.PosY = Convert.ToSingle(file["posY"]);
            return StringUtil.IsNull(File.FileName) ? 2 : 0;
        }

        private void LoadSeal(Hashtable seal)
        {
            if (seal != null)
            {
                Seal = new SignSeal();
                Seal.SealType = Convert.ToInt32(seal["sealType"]);
                Seal.Image = Convert.ToString(seal["image"]);
            }
        }

        /// <summary>
        /// Returns 0, or ErrorConfig.PARAM_ERROR for text that is not JSON, a missing cert or
        /// file, or a value of the wrong kind.
        /// </summary>
        public int LoadByJSON(string json)
        {
            try
            {
                Hashtable root = (Hashtable)JSON.JsonDecode(json);
                if (root["signType"] != null)
                {
                    SignType = Convert.ToInt32(root["signType"]);
                }
                if (LoadCert((Hashtable)root["cert"]) > 0 || LoadFile((Hashtable)root["file"]) > 0)
                {
                    return ErrorConfig.PARAM_ERROR;
                }
                LoadSeal((Hashtable)root["seal"]);
            }
            catch (Exception e)
            {
                return ErrorConfig.PARAM_ERROR;
            }
            return 0;
        }
    }
}
