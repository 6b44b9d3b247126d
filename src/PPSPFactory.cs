/*
 * Maps either a settings-format enum or a task-parser enum to the matching page-setting parser:
 * ini gives IniPPSP, xml gives XmlPPSP and db gives DbPPSP. Both overloads throw for any value
 * outside these three cases.
 */
using System;

namespace SpiderLib
{
    //class PPSPFactory
    public class PPSPFactory
    {
        //constructor PPSPFactory()
        public PPSPFactory()
        {
        }

        //function CreatePPSP(PPSPType ppspType)
        public PageProSettingParser CreatePPSP(PPSPType ppspType)
        {
            switch (ppspType)
            {
                case PPSPType.db:
                    return new DbPPSP();
                case PPSPType.ini:
                    return new IniPPSP();
                case PPSPType.xml:
                    return new XmlPPSP();
                default:
                    throw new Exception("SpiderLib.PPSPFactory::CreatePPSP():无正确的类型");
            }
        }

        //function CreatePPSP(TaskParserType tpType)
        public PageProSettingParser CreatePPSP(TaskParserType tpType)
        {
            // TaskParserType has the same three names as PPSPType, so both overloads return the
            // same parser type for the same format.
            switch (tpType)
            {
                case TaskParserType.db:
                    return new DbPPSP();
                case TaskParserType.ini:
                    return new IniPPSP();
                case TaskParserType.xml:
                    return new XmlPPSP();
                default:
                    throw new Exception("SpiderLib.PPSPFactory::CreatePPSP:没有合适的tpType");
            }            
        }
    }
}
