/*
 * Provides three fixed catalogues of body parts: human, large animal and small animal. Each is a
 * list of BodyPart values built from three strings: an uppercase code, a display name, and a third
 * code that the trailing comments mark as SNOMED or not. The class holds no fields, and each
 * property builds a new array on every read, so nothing is shared between calls and the order of
 * access does not matter. Many entries repeat across the lists, but the same first argument can
 * carry a different name or third code in each list, so results depend on which list is read.
 */
using System.Collections.Generic;

namespace Lanviza.Core
{
    /// <summary>
    /// Static and stateless, so the three properties can be read from any thread in any order. Each
    /// read builds its own array and BodyPart objects, so changing or sorting a returned array
    /// never affects another caller or a later read.
    /// </summary>
    public static class BodyParts
    {
        /// <summary>
        /// Because this is an expression-bodied property, every access allocates the whole array
        /// and every BodyPart again. A caller that enumerates it several times should keep the
        /// result in a local. Many entries pass an empty first argument (for example "Anomalous
        /// pulmonary vein"), and JAW appears twice, for "Jaw region" and "Mandible", so the first
        /// argument is not a unique key. Third codes also repeat: "43799004" backs Chest,
        /// Intra-thoracic and Thorax. The five fetal entries have an empty third argument. Order
        /// roughly follows the display name, with exceptions such as "Pulmonary arteriovenous
        /// fistula" placed among the congenital coronary entries.
        /// </summary>
        public static IEnumerable<BodyPart> Human => new[]
        {
            new BodyPart("ABDOMEN", "Abdomen", "818981001"),                                                        //snomed
            new BodyPart("ABDOMENPELVIS", "Abdomen and Pelvis", "818982008"),                                       //snomed
            new BodyPart("ABDOMINALAORTA", "Abdominal aorta", "7832008"),                                           //snomed
            new BodyPart("ACJOINT", "Acromioclavicular joint", "85856004"),                                         //snomed
            new BodyPart("ADRENAL", "Adrenal gland", "23451007"),                                                   //snomed
            new BodyPart("AMNIOTICFLUID", "Amniotic fluid", "77012006"),                                            //snomed
            new BodyPart("ANKLE", "Ankle joint", "70258002"),                                                       //snomed
            new BodyPart(""         , "Anomalous pulmonary vein", "128585006"),                                     //snomed
            new BodyPart("ANTECUBITALV", "Antecubital vein", "128553008"),                                          //snomed
            new BodyPart("ANTCARDIACV", "Anterior cardiac vein", "194996006"),                                      //snomed
            new BodyPart("ACA", "Anterior cerebral artery", "60176003"),                                            //snomed
            new BodyPart("ANTCOMMA", "Anterior communicating artery", "8012006"),                                   //snomed
            new BodyPart("ANTSPINALA", "Anterior spinal artery", "17388009"),                                       //snomed
            new BodyPart("ANTTIBIALA", "Anterior tibial artery", "68053000"),                                       //snomed
            new BodyPart("ANUS", "Anus", "53505006"),                                                               //snomed
            new BodyPart("ANUSRECTUMSIGMD", "Anus, rectum and sigmoid colon", "110612005"),                         //snomed
            new BodyPart("AORTA", "Aorta", "15825003"),                                                             //snomed
            new BodyPart("AORTICARCH", "Aortic arch", "57034009"),                                                  //snomed
            new BodyPart("AORTICFISTULA", "Aortic fistula", "128551005"),                                           //snomed
            new BodyPart(""         , "Apex of left ventricle", "128564006"),                                       //snomed
            new BodyPart(""         , "Apex of Lung", "86598002"),                                                  //snomed
            new BodyPart(""         , "Apex of right ventricle", "128565007"),                                      //snomed
            new BodyPart("APPENDIX", "Appendix", "66754008"),                                                       //snomed
            new BodyPart("ARTERY", "Artery", "51114001"),                                                           //snomed
            new BodyPart("ASCAORTA", "Ascending aorta", "54247002"),                                                //snomed
            new BodyPart("ASCENDINGCOLON", "Ascending colon", "9040008"),                                           //snomed
            new BodyPart("ATRIUM", "Atrium", "59652004"),                                                           //snomed
            new BodyPart("AXILLA", "Axilla", "91470000"),                                                           //snomed
            new BodyPart("AXILLARYA", "Axillary Artery", "67937003"),                                               //snomed
            new BodyPart("AXILLARYV", "Axillary vein", "68705008"),                                                 //snomed
            new BodyPart("AZYGOSVEIN", "Azygos vein", "72107004"),                                                  //snomed
            new BodyPart("BACK", "Back", "77568009"),                                                               //snomed
            new BodyPart("BAFFLE", "Baffle", "128981007"),                                                          //snomed
            new BodyPart("BASILARA", "Basilar artery", "59011009"),                                                 //snomed
            new BodyPart("BILEDUCT", "Bile duct", "28273000"),                                                      //snomed
            new BodyPart("BILIARYTRACT", "Biliary tract", "34707002"),                                              //snomed
            new BodyPart("BLADDER", "Bladder", "89837001"),                                                         //snomed
            new BodyPart("BLADDERURETHRA", "Bladder and urethra", "110837003"),                                     //snomed
            new BodyPart(""         , "Body conduit", "91830000"),                                                  //snomed
            new BodyPart(""         , "Bone of lower limb", "72001000"),                                            //snomed
            new BodyPart(""         , "Bone of upper limb", "371195002"),                                           //snomed
            new BodyPart(""         , "Boyd's perforating vein", "128548003"),                                      //snomed
            new BodyPart("BRACHIALA", "Brachial artery", "17137000"),                                               //snomed
            new BodyPart("BRACHIALV", "Brachial vein", "20115005"),                                                 //snomed
            new BodyPart("BRAIN", "Brain", "12738006"),                                                             //snomed
            new BodyPart("BREAST", "Breast", "76752008"),                                                           //snomed
            new BodyPart(""         , "Broad ligament", "34411009"),                                                //snomed
            new BodyPart("BRONCHUS", "Bronchus", "955009"),                                                         //snomed
            new BodyPart(""         , "Buccal region of face", "60819002"),                                         //snomed
            new BodyPart("BUTTOCK", "Buttock", "46862004"),                                                         //snomed
            new BodyPart("CALCANEUS", "Calcaneus", "80144004"),                                                     //snomed
            new BodyPart("CALF", "Calf of leg", "53840002"),                                                        //snomed
            new BodyPart(""         , "Calyx", "2334006"),                                                          //snomed
            new BodyPart("CAROTID", "Carotid Artery", "69105007"),                                                  //snomed
            new BodyPart("BULB"     , "Carotid bulb", "21479005"),                                                  //snomed
            new BodyPart("CELIACA", "Celiac artery", "57850000"),                                                   //snomed
            new BodyPart("CEPHALICV", "Cephalic vein", "20699002"),                                                 //snomed
            new BodyPart("CEREBELLUM", "Cerebellum", "113305005"),                                                  //snomed
            new BodyPart("CEREBRALA", "Cerebral artery", "88556005"),                                               //snomed
            new BodyPart("CEREBHEMISPHERE", "Cerebral hemisphere", "372073000"),                                    //snomed
            new BodyPart("CSPINE", "Cervical spine", "122494005"),                                                  //snomed
            new BodyPart("CTSPINE", "Cervico-thoracic spine", "297171002"),                                         //snomed
            new BodyPart("CERVIX", "Cervix", "71252005"),                                                           //snomed
            new BodyPart("CHEEK", "Cheek", "60819002"),                                                             //snomed
            new BodyPart("CHEST", "Chest", "43799004"),                                                             //snomed
            new BodyPart("CHESTABDPELVIS", "Chest, Abdomen and Pelvis", "416775004"),                               //snomed
            new BodyPart("CHESTABDOMEN", "Chest and Abdomen", "416550000"),                                         //snomed
            new BodyPart("CHOROIDPLEXUS", "Choroid plexus", "80621003"),                                            //snomed
            new BodyPart("CIRCLEOFWILLIS", "Circle of Willis", "11279006"),                                         //snomed
            new BodyPart("CLAVICLE", "Clavicle", "51299004"),                                                       //snomed
            new BodyPart("COCCYX", "Coccyx", "64688005"),                                                           //snomed
            new BodyPart("COLON", "Colon", "71854001"),                                                             //snomed
            new BodyPart(""         , "Common atrium", "253276007"),                                                //snomed
            new BodyPart("COMMONBILEDUCT", "Common bile duct", "79741001"),                                         //snomed
            new BodyPart("CCA", "Common carotid artery", "32062004"),                                               //snomed
            new BodyPart("CFA", "Common femoral artery", "181347005"),                                              //snomed
            new BodyPart("CFV", "Common femoral vein", "397363009"),                                                //snomed
            new BodyPart("COMILIACA", "Common iliac artery", "73634005"),                                           //snomed
            new BodyPart("COMILIACV", "Common iliac vein", "46027005"),                                             //snomed
            new BodyPart(""         , "Common ventricle", "45503006"),                                              //snomed
            new BodyPart(""         , "Congenital coronary artery fistula to left atrium", "128555001"),            //snomed
            new BodyPart(""         , "Congenital coronary artery fistula to left ventricle", "128556000"),         //snomed
            new BodyPart(""         , "Congenital coronary artery fistula to right atrium", "128557009"),           //snomed
            new BodyPart(""         , "Congenital coronary artery fistula to right ventricle", "128558004"),        //snomed
            new BodyPart(""         , "Pulmonary arteriovenous fistula", "111289009"),                              //snomed
            new BodyPart("CORNEA", "Cornea", "28726007"),                                                           //snomed
            new BodyPart("CORONARYARTERY", "Coronary artery", "41801008"),                                          //snomed
            new BodyPart("CORONARYSINUS", "Coronary sinus", "90219004"),                                            //snomed
            new BodyPart(""         , "Cranial venous system", "128320002"),                                        //snomed
            new BodyPart("DESCAORTA", "Descending aorta", "32672002"),                                              //snomed
            new BodyPart("DESCENDINGCOLON", "Descending colon", "32622004"),                                        //snomed
            new BodyPart(""         , "Dodd's perforating vein", "128554002"),                                      //snomed
            new BodyPart("DUODENUM", "Duodenum", "38848004"),                                                       //snomed
            new BodyPart("EAR", "Ear", "117590005"),                                                                //snomed
            new BodyPart("ELBOW", "Elbow joint", "16953009"),                                                       //snomed
            new BodyPart("ENDOARTERIAL", "Endo-arterial", "51114001"),                                              //snomed
            new BodyPart("ENDOCARDIAC", "Endo-cardiac", "80891009"),                                                //snomed
            new BodyPart("ENDOESOPHAGEAL", "Endo-esophageal", "32849002"),                                          //snomed
            new BodyPart("ENDOMETRIUM", "Endometrium", "2739003"),                                                  //snomed
            new BodyPart("ENDONASAL", "Endo-nasal", "53342003"),                                                    //snomed
            new BodyPart("ENDONASOPHARYNYX", "Endo-nasopharyngeal", "18962004"),                                    //snomed
            new BodyPart("ENDORECTAL", "Endo-rectal", "34402009"),                                                  //snomed
            new BodyPart("ENDORENAL", "Endo-renal", "64033007"),                                                    //snomed
            new BodyPart("ENDOURETERIC", "Endo-ureteric", "87953007"),                                              //snomed
            new BodyPart("ENDOURETHRAL", "Endo-urethral", "13648007"),                                              //snomed
            new BodyPart("ENDOVAGINAL", "Endo-vaginal", "76784001"),                                                //snomed
            new BodyPart("ENDOVASCULAR", "Endo-vascular", "59820001"),                                              //snomed
            new BodyPart("ENDOVENOUS", "Endo-venous", "29092000"),                                                  //snomed
            new BodyPart("ENDOVESICAL", "Endo-vesical", "48367006"),                                                //snomed
            new BodyPart("WHOLEBODY", "Entire body", "38266002"),                                                   //snomed
            new BodyPart("EPIDIDYMIS", "Epididymis", "87644002"),                                                   //snomed
            new BodyPart("EPIGASTRIC", "Epigastric region", "27947004"),                                            //snomed
            new BodyPart("ESOPHAGUS", "Esophagus", "32849002"),                                                     //snomed
            new BodyPart("", "Esophagus, stomach and duodenum", "110861005"),                                       //snomed
            new BodyPart("EAC", "External auditory canal", "84301002"),                                             //snomed
            new BodyPart("ECA", "External carotid artery", "22286001"),                                             //snomed
            new BodyPart("EXTILIACA", "External iliac artery", "113269004"),                                        //snomed
            new BodyPart("EXTILIACV", "External iliac vein", "63507001"),                                           //snomed
            new BodyPart("EXTJUGV", "External jugular vein", "71585003"),                                           //snomed
            new BodyPart("EXTREMITY", "Extremity", "66019005"),                                                     //snomed
            new BodyPart("EYE", "Eye", "81745001"),                                                                 //snomed
            new BodyPart("EYELID", "Eyelid", "80243003"),                                                           //snomed
            new BodyPart("", "Eye region", "371398005"),                                                            //snomed
            new BodyPart("FACE", "Face", "89545001"),                                                               //snomed
            new BodyPart("FACIALA", "Facial artery", "23074001"),                                                   //snomed
            new BodyPart("", "Facial bones", "91397008"),                                                           //snomed
            new BodyPart("FEMORALA", "Femoral artery", "7657000"),                                                  //snomed
            new BodyPart("FEMORALV", "Femoral vein", "83419000"),                                                   //snomed
            new BodyPart("FEMUR", "Femur", "71341001"),                                                             //snomed
            new BodyPart("FETALARM", "Fetal arm", ""),                                                              //not in snomed                                 
            new BodyPart("FETALDIGIT", "Fetal digit", ""),                                                          //not in snomed                                  
            new BodyPart("FETALHEART", "Fetal heart", ""),                                                          //not in snomed                                 
            new BodyPart("FETALLEG", "Fetal leg", ""),                                                              //not in snomed                                                               
            new BodyPart("FETALPOLE", "Fetal pole", ""),                                                            //not in snomed                                               
            new BodyPart("FIBULA", "Fibula", "87342007"),                                                           //snomed
            new BodyPart("FINGER", "Finger", "7569003"),                                                            //snomed
            new BodyPart("FLANK", "Flank", "58602004"),                                                             //snomed
            new BodyPart("FONTANEL", "Fontanel of skull", "79361005"),                                              //snomed
            new BodyPart("FOOT", "Foot", "56459004"),                                                               //snomed
            new BodyPart("FOREARM", "Forearm", "14975008"),                                                         //snomed
            new BodyPart("4THVENTRICLE", "Fourth ventricle", "35918002"),                                           //snomed
            new BodyPart("GALLBLADDER", "Gallbladder", "28231008"),                                                 //snomed
            new BodyPart("GASTRICV", "Gastric vein", "110568007"),                                                  //snomed
            new BodyPart("GENICULARA", "Genicular artery", "128559007"),                                            //snomed
            new BodyPart("GESTSAC", "Gestational sac", "300571009"),                                                //snomed
            new BodyPart("GLUTEAL", "Gluteal region", "46862004"),                                                  //snomed
            new BodyPart(""         , "Great cardiac vein", "5928000"),                                             //snomed
            new BodyPart("GSV", "Great saphenous vein", "60734001"),                                                //snomed
            new BodyPart("HAND", "Hand", "85562004"),                                                               //snomed
            new BodyPart("HEAD", "Head", "69536005"),                                                               //snomed
            new BodyPart("HEADNECK", "Head and Neck", "774007"),                                                    //snomed
            new BodyPart("HEART", "Heart", "80891009"),                                                             //snomed
            new BodyPart("HEPATICA", "Hepatic artery", "76015000"),                                                 //snomed 
            new BodyPart("HEPATICV", "Hepatic vein", "8993003"),                                                    //snomed
            new BodyPart("HIP", "Hip joint", "24136001"),                                                           //snomed
            new BodyPart("HUMERUS", "Humerus", "85050009"),                                                         //snomed
            new BodyPart(""         , "Hunterian perforating vein", "128560002"),                                   //snomed
            new BodyPart("HYPOGASTRIC", "Hypogastric region", "11708003"),                                          //snomed
            new BodyPart("HYPOPHARYNX", "Hypopharynx", "81502006"),                                                 //snomed                 
            new BodyPart("ILEUM", "Ileum", "34516001"),                                                             //snomed
            new BodyPart(""         , "Iliac and/or femoral artery", "299716001"),                                  //snomed
            new BodyPart("ILIACA", "Iliac artery", "10293006"),                                                     //snomed
            new BodyPart("ILIACV", "Iliac vein", "244411005"),                                                      //snomed
            new BodyPart("ILIUM", "Ilium", "22356005"),                                                             //snomed
            new BodyPart(""         , "Inferior cardiac vein", "195416006"),                                        //snomed
            new BodyPart(""         , "Inferior left pulmonary vein", "51249003"),                                  //snomed
            new BodyPart("INFMESA", "Inferior mesenteric artery", "33795007"),                                      //snomed
            new BodyPart(""         , "Inferior right pulmonary vein", "113273001"),                                //snomed
            new BodyPart("INFVENACAVA", "Inferior vena cava", "64131007"),                                          //snomed
            new BodyPart("INGUINAL", "Inguinal region", "26893007"),                                                //snomed
            new BodyPart("INNOMINATEA", "Innominate artery", "12691009"),                                           //snomed
            new BodyPart("INNOMINATEV", "Innominate vein", "8887007"),                                              //snomed
            new BodyPart("IAC","Internal Auditory Canal", "361078006"),                                             //snomed
            new BodyPart("ICA", "Internal carotid artery", "86117002"),                                             //snomed
            new BodyPart("INTILIACA", "Internal iliac artery", "90024005"),                                         //snomed
            new BodyPart("INTJUGULARV", "Internal jugular vein", "12123001"),                                       //snomed
            new BodyPart("INTMAMMARYA", "Internal mammary artery", "69327007"),                                     //snomed
            new BodyPart(""         , "Intra-abdominopelvic", "818987002"),
            new BodyPart(""         , "Intra-articular", "131183008"),                                              //snomed
            new BodyPart("INTRACRANIAL", "Intracranial", "1101003"),                                                //snomed
            new BodyPart(""         , "Intra-esophageal", "32849002"),                                              //snomed
            new BodyPart(""         , "Intra-pelvic", "816989007"),                                                 //snomed
            new BodyPart(""         , "Intra-thoracic", "43799004"),                                                //snomed 
            new BodyPart("JAW", "Jaw region", "661005"),                                                            //snomed
            new BodyPart("JEJUNUM", "Jejunum", "21306003"),                                                         //snomed
            new BodyPart("JOINT", "Joint", "39352004"),                                                             //snomed
            new BodyPart(""         , "Juxtaposed atrial appendage", "128563000"),                                  //snomed
            new BodyPart("KIDNEY", "Kidney", "64033007"),                                                           //snomed
            new BodyPart("KNEE", "Knee", "72696002"),                                                               //snomed
            new BodyPart("LACRIMALA", "Lacrimal artery", "59749000"),                                               //snomed
            new BodyPart(""         , "Lacrimal artery of right eye", "128979005"),                                 //snomed
            new BodyPart("LARGEINTESTINE", "Large intestine", "14742008"),                                          //snomed
            new BodyPart("LARYNX", "Larynx", "4596009"),                                                            //snomed
            new BodyPart("LATVENTRICLE", "Lateral Ventricle", "66720007"),                                          //snomed
            new BodyPart("LATRIUM", "Left atrium", "82471001"),                                                     //snomed
            new BodyPart(""         , "Left auricular appendage", "33626005"),                                      //snomed
            new BodyPart("LFEMORALA", "Left femoral artery", "113270003"),                                          //snomed
            new BodyPart("LHEPATICV", "Left hepatic vein", "273202007"),                                            //snomed
            new BodyPart("LHYPOCHONDRIAC", "Left hypochondriac region", "133945003"),                               //snomed
            new BodyPart("LINGUINAL", "Left inguinal region", "85119005"),                                          //snomed
            new BodyPart("LLQ", "Left lower quadrant of abdomen", "68505006"),                                      //snomed
            new BodyPart("LLUMBAR", "Left lumbar region", "133943005"),                                             //snomed
            new BodyPart("LPORTALV", "Left portal vein", "70253006"),                                               //snomed
            new BodyPart("LPULMONARYA", "Left pulmonary artery", "50408007"),                                       //snomed
            new BodyPart("LUQ", "Left upper quadrant of abdomen", "86367003"),                                      //snomed
            new BodyPart("LVENTRICLE", "Left ventricle", "87878005"),                                               //snomed
            new BodyPart(""         , "Left ventricle inflow", "70238003"),                                         //snomed
            new BodyPart(""         , "Left ventricle outflow tract", "13418002"),                                  //snomed
            new BodyPart("LINGUALA", "Lingual artery", "113264009"),                                                //snomed
            new BodyPart("LIVER", "Liver", "10200004"),                                                             //snomed
            new BodyPart(""         , "Lower inner quadrant of breast", "19100000"),                                //snomed
            new BodyPart("LEG", "Lower leg", "30021000"),                                                           //snomed
            new BodyPart(""         , "Lower limb", "61685007"),                                                    //snomed
            new BodyPart(""         , "Lower outer quadrant of breast", "33564002"),                                //snomed
            new BodyPart("LUMBARA", "Lumbar artery", "34635009"),                                                   //snomed
            new BodyPart("LUMBAR", "Lumbar region", "52612000"),                                                    //snomed
            new BodyPart("LSPINE", "Lumbar spine", "122496007"),                                                    //snomed
            new BodyPart("LSSPINE", "Lumbo-sacral spine", "297173004"),                                             //snomed
            new BodyPart("LUMEN", "Lumen of blood vessel", "91747007"),                                             //snomed
            new BodyPart("LUNG", "Lung", "39607008"),                                                               //snomed
            new BodyPart("JAW", "Mandible", "91609006"),                                                            //snomed
            new BodyPart("MASTOID", "Mastoid bone", "59066005"),                                                    //snomed
            new BodyPart("MAXILLA", "Maxilla", "70925003"),                                                         //snomed
            new BodyPart("MEDIASTINUM", "Mediastinum", "72410000"),                                                 //snomed
            new BodyPart("MESENTRICA", "Mesenteric artery", "86570000"),                                            //snomed
            new BodyPart("MESENTRICV", "Mesenteric vein", "128583004"),                                             //snomed
            new BodyPart("MCA", "Middle cerebral artery", "17232002"),                                              //snomed
            new BodyPart("MIDHEPATICV", "Middle hepatic vein", "273099000"),                                        //snomed
            new BodyPart("MORISONSPOUCH", "Morisons pouch", "243977002"),                                           //snomed                 
            new BodyPart("MOUTH", "Mouth", "123851003"),                                                            //snomed
            new BodyPart(""         , "Muscle of lower limb", "102292000"),                                         //snomed
            new BodyPart(""         , "Muscle of upper limb", "30608006"),                                          //snomed
            new BodyPart(""         , "Nasal bone", "74386004"),                                                    //snomed
            new BodyPart("NASOPHARYNX", "Nasopharynx", "360955006"),                                                //snomed
            new BodyPart("NECK", "Neck", "45048000"),                                                               //snomed
            new BodyPart("NECKCHESTABDPELV", "Neck, Chest, Abdomen and Pelvis", "416319003"),                       //snomed
            new BodyPart("NECKCHESTABDOMEN", "Neck, Chest and Abdomen", "416152001"),                               //snomed
            new BodyPart("NECKCHEST", "Neck and Chest", "417437006"),                                               //snomed      
            new BodyPart("NOSE", "Nose", "45206002"),                                                               //snomed   
            new BodyPart("OCCPITALA", "Occipital artery", "31145008"),                                              //snomed
            new BodyPart("OCCIPTALV", "Occipital vein", "32114007"),                                                //snomed
            new BodyPart(""         , "Omental bursa", "113346000"),                                                //snomed
            new BodyPart(""         , "Omentum", "27398004"),                                                       //snomed
            new BodyPart("OPHTHALMICA", "Ophthalmic artery", "53549008"),                                           //snomed
            new BodyPart("OPTICCANAL", "Optic canal", "55024004"),                                                  //snomed
            new BodyPart("ORBIT", "Orbital structure", "363654007"),                                                //snomed
            new BodyPart("OVARY", "Ovary", "15497006"),                                                             //snomed
            new BodyPart("PANCREAS", "Pancreas", "15776009"),                                                       //snomed
            new BodyPart("PANCREATICDUCT", "Pancreatic duct", "69930009"),                                          //snomed
            new BodyPart("PANCBILEDUCT", "Pancreatic duct and bile duct systems", "110621006"),                     //snomed
            new BodyPart(""         , "Paranasal sinus", "2095001"),                                                //snomed
            new BodyPart("PARASTERNAL", "Parasternal", "91691001"),                                                 //snomed
            new BodyPart("PARATHYROID", "Parathyroid", "111002"),                                                   //snomed                   
            new BodyPart("PAROTID", "Parotid gland", "45289007"),                                                   //snomed                  
            new BodyPart("PATELLA", "Patella", "64234005"),                                                         //snomed
            new BodyPart(""         , "Patent ductus arteriosus", "83330001"),                                      //snomed               
            new BodyPart("PELVIS", "Pelvis", "816092008"),                                                          //snomed 
            new BodyPart(""         , "Pelvis and lower extremities", "416631005"),                                 //snomed 
            new BodyPart("PENILEA", "Penile artery", "282044005"),                                                  //snomed                  
            new BodyPart("PENIS", "Penis", "18911002"),                                                             //snomed 
            new BodyPart("PERINEUM", "Perineum", "38864007"),                                                       //snomed
            new BodyPart("PERONEALA", "Peroneal artery", "8821006"),                                                //snomed
            new BodyPart(""         , "Phantom", "113681"),                                                         //not in snomed           
            new BodyPart("PHARYNX", "Pharynx", "54066008"),                                                         //snomed
            new BodyPart("PHARYNXLARYNX", "Pharynx and larynx", "312535008"),                                       //snomed
            new BodyPart("PLACENTA", "Placenta", "78067005"),                                                       //snomed
            new BodyPart("POPLITEALA", "Popliteal artery", "43899006"),                                             //snomed
            new BodyPart("POPLITEALFOSSA", "Popliteal fossa", "32361000"),                                          //snomed
            new BodyPart("POPLITEALV", "Popliteal vein", "56849005"),                                               //snomed
            new BodyPart("PORTALV", "Portal vein", "32764006"),                                                     //snomed
            new BodyPart("PCA", "Posterior cerebral artery", "70382005"),                                           //snomed
            new BodyPart("POSCOMMA", "Posterior communicating artery", "43119007"),                                 //snomed
            new BodyPart(""         , "Posterior medial tributary", "128569001"),                                   //snomed
            new BodyPart("POSTIBIALA", "Posterior tibial artery", "13363002"),                                      //snomed
            new BodyPart(""         , "Primitive aorta", "14944004"),                                               //snomed                  
            new BodyPart(""         , "Primitive pulmonary artery", "91707000"),                                    //snomed  
            new BodyPart("PROFFEMA", "Profunda femoris artery", "31677005"),                                        //snomed
            new BodyPart("PROFFEMV", "Profunda femoris vein", "23438002"),                                          //snomed
            new BodyPart("PROSTATE", "Prostate", "41216001"),                                                       //snomed
            new BodyPart("PULMONARYA", "Pulmonary artery", "81040000"),                                             //snomed
            new BodyPart(""         , "Pulmonary artery conduit", "128584005"),                                     //snomed
            new BodyPart(""         , "Pulmonary chamber of cor triatriatum", "128586007"),                         //snomed
            new BodyPart("PULMONARYV", "Pulmonary vein", "122972007"),                                              //snomed
            new BodyPart(""         , "Pulmonary vein confluence", "128566008"),                                    //snomed
            new BodyPart(""         , "Pulmonary venous atrium", "128567004"),                                      //snomed
            new BodyPart("RADIALA", "Radial artery", "45631007"),                                                   //snomed
            new BodyPart("RADIUS", "Radius", "62413002"),                                                           //snomed
            new BodyPart("RADIUSULNA", "Radius and ulna", "110535000"),                                             //snomed
            new BodyPart("CULDESAC", "Rectouterine pouch", "53843000"),                                             //snomed                  
            new BodyPart("RECTUM", "Rectum", "34402009"),                                                           //snomed
            new BodyPart("RENALA", "Renal artery", "2841007"),                                                      //snomed
            new BodyPart(""         , "Renal pelvis", "25990002"),                                                  //snomed
            new BodyPart("RENALV", "Renal vein", "56400007"),                                                       //snomed
            new BodyPart("RETROPERITONEUM", "Retroperitoneum", "82849001"),                                         //snomed
            new BodyPart("RIB", "Rib", "113197003"),                                                                //snomed
            new BodyPart("RATRIUM", "Right atrium", "73829009"),                                                    //snomed
            new BodyPart(""         , "Right auricular appendage", "68300000"),                                     //snomed
            new BodyPart("RFEMORALA", "Right femoral artery", "69833005"),                                          //snomed
            new BodyPart("RHEPATICV", "Right hepatic vein", "272998002"),                                           //snomed
            new BodyPart("RHYPOCHONDRIAC", "Right hypochondriac region", "133946002"),                              //snomed
            new BodyPart("RINGUINAL", "Right inguinal region", "37117007"),                                         //snomed
            new BodyPart("RLQ", "Right lower quadrant of abdomen", "48544008"),                                     //snomed
            new BodyPart("RLUMBAR", "Right lumbar region", "133944004"),                                            //snomed
            new BodyPart("RPORTALV", "Right portal vein", "73931004"),                                              //snomed
            new BodyPart("RPULMONARYA", "Right pulmonary artery", "78480002"),                                      //snomed
            new BodyPart("RUQ", "Right upper quadrant of abdomen", "50519007"),                                     //snomed
            new BodyPart("RVENTRICLE", "Right ventricle", "53085002"),                                              //snomed
            new BodyPart(""         , "Right ventricle inflow", "8017000"),                                         //snomed
            new BodyPart(""         , "Right ventricle outflow tract", "44627009"),                                 //snomed
            new BodyPart("SIJOINT", "Sacroiliac joint", "39723000"),                                                //snomed
            new BodyPart("SSPINE", "Sacrum", "54735007"),                                                           //snomed
            new BodyPart("SFJ", "Saphenofemoral junction", "128587003"),                                            //snomed
            new BodyPart("SAPHENOUSV", "Saphenous vein", "362072009"),                                              //snomed
            new BodyPart("SCALP", "Scalp", "41695006"),                                                             //snomed
            new BodyPart("SCAPULA", "Scapula", "79601000"),                                                         //snomed
            new BodyPart("SCLERA", "Sclera", "18619003"),                                                           //snomed
            new BodyPart("SCROTUM", "Scrotum", "20233005"),                                                         //snomed
            new BodyPart("SELLA", "Sella turcica", "42575006"),                                                     //snomed
            new BodyPart("SEMVESICLE", "Seminal vesicle", "64739004"),                                              //snomed
            new BodyPart("SESAMOID", "Sesamoid bones of foot", "58742003"),                                         //snomed
            new BodyPart("SHOULDER", "Shoulder", "16982005"),                                                       //snomed
            new BodyPart("SIGMOID", "Sigmoid colon", "60184004"),                                                   //snomed
            new BodyPart("SKULL", "Skull", "89546000"),                                                             //snomed
            new BodyPart("SMALLINTESTINE", "Small intestine", "30315005"),                                          //snomed
            new BodyPart("SPINALCORD", "Spinal cord", "2748008"),                                                   //snomed
            new BodyPart("SPINE", "Spine", "421060004"),                                                            //snomed
            new BodyPart("SPLEEN", "Spleen", "78961009"),                                                           //snomed
            new BodyPart("SPLENICA", "Splenic artery", "22083002"),                                                 //snomed
            new BodyPart("SPLENICV", "Splenic vein", "35819009"),                                                   //snomed
            new BodyPart("SCJOINT", "Sternoclavicular joint", "7844006"),                                           //snomed 
            new BodyPart("STERNUM", "Sternum", "56873002"),                                                         //snomed
            new BodyPart("STOMACH", "Stomach", "69695003"),                                                         //snomed
            new BodyPart("SUBCLAVIANA", "Subclavian artery", "36765005"),                                           //snomed
            new BodyPart("SUBCLAVIANV", "Subclavian vein", "9454009"),                                              //snomed
            new BodyPart("SUBCOSTAL", "Subcostal", "19695001"),                                                     //snomed
            new BodyPart(""         , "Submandibular area", "5713008"),                                             //snomed                  
            new BodyPart("SUBMANDIBULAR", "Submandibular gland", "54019009"),                                       //snomed
            new BodyPart(""         , "Submental", "170887008"),                                                    //snomed                 
            new BodyPart(""         , "Subxiphoid", "5076001"),                                                     //snomed
            new BodyPart("SFA", "Superficial femoral artery", "181349008"),                                         //snomed
            new BodyPart("SFV", "Superficial femoral vein", "397364003"),                                           //snomed
            new BodyPart(""         , "Superficial temporal artery", "15672000"),                                   //snomed 
            new BodyPart("LSUPPULMONARYV", "Superior left pulmonary vein", "43863001"),                             //snomed
            new BodyPart("SMA", "Superior mesenteric artery", "42258001"),                                          //snomed
            new BodyPart("RSUPPULMONARYV", "Superior right pulmonary vein", "8629005"),                             //snomed
            new BodyPart("SUPTHYROIDA", "Superior thyroid artery", "72021004"),                                     //snomed
            new BodyPart("SVC", "Superior vena cava", "48345005"),                                                  //snomed
            new BodyPart("SUPRACLAVICULAR", "Supraclavicular region of neck", "77621008"),                          //snomed
            new BodyPart("SUPRAPUBIC", "Suprapubic region", "11708003"),                                            //snomed
            new BodyPart(""         , "Suprasternal notch", "26493002"),                                            //snomed
            new BodyPart(""         , "Systemic collateral artery to lung", "128589000"),                           //snomed
            new BodyPart(""         , "Systemic venous atrium", "128568009"),                                       //snomed
            new BodyPart(""         , "Tarsal joint", "27949001"),                                                  //snomed
            new BodyPart("TMJ", "Temporomandibular joint", "53620006"),                                             //snomed                     
            new BodyPart("TESTIS", "Testis", "40689003"),                                                           //snomed
            new BodyPart("THALAMUS", "Thalamus", "42695009"),                                                       //snomed 
            new BodyPart("THIGH", "Thigh", "68367000"),                                                             //snomed
            new BodyPart("3RDVENTRICLE", "Third ventricle", "49841001"),                                            //snomed 
            new BodyPart("THORACICAORTA", "Thoracic aorta", "113262008"),                                           //snomed
            new BodyPart("TSPINE", "Thoracic spine", "122495006"),                                                  //snomed
            new BodyPart("TLSPINE", "Thoraco-lumbar spine", "297172009"),                                           //snomed 
            new BodyPart("THORAX", "Thorax", "43799004"),                                                           //snomed
            new BodyPart("THUMB", "Thumb", "76505004"),                                                             //snomed
            new BodyPart("THYMUS", "Thymus", "9875009"),                                                            //snomed
            new BodyPart("THYROID", "Thyroid", "69748006"),                                                         //snomed
            new BodyPart("TIBIA", "Tibia", "12611008"),                                                             //snomed           
            new BodyPart("TIBIAFIBULA", "Tibia and fibula", "110536004"),                                           //snomed           
            new BodyPart("TOE", "Toe", "29707007"),                                                                 //snomed
            new BodyPart("TONGUE", "Tongue", "21974007"),                                                           //snomed
            new BodyPart("TRACHEA", "Trachea", "44567001"),                                                         //snomed
            new BodyPart("TRACHEABRONCHUS", "Trachea and bronchus", "110726009"),                                   //snomed
            new BodyPart("TRANSVERSECOLON", "Transverse colon", "485005"),                                          //snomed
            new BodyPart("", "Truncus arteriosus communis", "61959006"),                                            //snomed
            new BodyPart("", "Truncus coeliacus", "57850000"),                                                      //snomed
            new BodyPart("ULNA", "Ulna", "23416004"),                                                               //snomed     
            new BodyPart("ULNARA", "Ulnar artery", "44984001"),                                                     //snomed
            new BodyPart("UMBILICALA", "Umbilical artery", "50536004"),                                             //snomed
            new BodyPart("UMBILICAL", "Umbilical region", "90290004"),                                              //snomed
            new BodyPart("UMBILICALV", "Umbilical vein", "284639000"),                                              //snomed
            new BodyPart("ARM", "Upper arm", "40983000"),                                                           //snomed
            new BodyPart("", "Upper inner quadrant of breast", "77831004"),                                         //snomed
            new BodyPart(""         , "Upper limb", "53120007"),                                                    //snomed
            new BodyPart(""         , "Upper outer quadrant of breast", "76365002"),                                //snomed
            new BodyPart("UPRURINARYTRACT", "Upper urinary tract", "431491007"),                                    //snomed
            new BodyPart("URETER", "Ureter", "87953007"),                                                           //snomed
            new BodyPart("URETHRA", "Urethra", "13648007"),                                                         //snomed
            new BodyPart("UTERUS", "Uterus", "35039007"),                                                           //snomed
            new BodyPart(""         , "Uterus and fallopian tubes", "110639002"),                                   //snomed
            new BodyPart("VAGINA", "Vagina", "76784001"),                                                           //snomed
            new BodyPart(""         , "Vascular graft", "118375008"),                                               //snomed
            new BodyPart("VEIN", "Vein", "29092000"),                                                               //snomed
            new BodyPart(""         , "Venous network", "34340008"),                                                //snomed
            new BodyPart(""         , "Ventricle", "21814001"),                                                     //snomed
            new BodyPart("VERTEBRALA", "Vertebral artery", "85234005"),                                             //snomed
            new BodyPart("", "Vertebral column and cranium", "110517009"),                                          //snomed
            new BodyPart("VULVA", "Vulva", "45292006"),                                                             //snomed
            new BodyPart("WRIST", "Wrist joint", "74670003"),                                                       //snomed
            new BodyPart("ZYGOMA", "Zygoma", "13881006"),                                                           //snomed
        };

        /// <summary>
        /// Also rebuilt on every access, like the other properties. Not every third argument is
        /// numeric: "Distal phalanx" carries "C3669027", so code that parses the third value as an
        /// integer would fail on this entry. The same first argument can map to a different third
        /// code than in the human list; CHEST gives "816094009" here but "43799004" there. Several
        /// limb entries are split into fore and hind variants, for example FOREFETLOCK and
        /// HINDFETLOCK, each with its own first argument and code. This list includes entries with
        /// empty first arguments, such as "Calcaneal tubercle".
        /// </summary>
        public static IEnumerable<BodyPart> LargeAnimal => new[]
        {
            new BodyPart("ABDOMEN", "Abdomen", "818981001"),                                                        //snomed
            new BodyPart("LEGS", "All legs", "42694008"),                                                           //snomed
            new BodyPart("ATLANTOAXIAL", "Atlantal-axial joint", "62555009"),                                       //snomed
            new BodyPart("ATLANTOOCCIPITAL", "Atlanto-occipital joint", "20292002"),                                //snomed
            new BodyPart("BLADDER", "Bladder", "89837001"),                                                         //snomed
            new BodyPart(""         , "Calcaneal tubercle", "82474009"),                                            //snomed                  
            new BodyPart("CARPUS", "Carpus", "8205005"),                                                            //snomed
            new BodyPart("CSPINE", "Cervical spine", "122494005"),                                                  //snomed
            new BodyPart("CTSPINE", "Cervico-thoracic spine", "297171002"),                                         //snomed
            new BodyPart("CHEST", "Chest", "816094009"),                                                            //snomed
            new BodyPart("CHESTABDOMEN", "Chest and Abdomen", "416550000"),                                         //snomed
            new BodyPart("TAIL", "Coccygeal vertrebrae", "18149002"),                                               //snomed
            new BodyPart("COLON", "Colon", "71854001"),                                                             //snomed
            new BodyPart("DIGIT", "Digit", "82680008"),                                                             //snomed
            new BodyPart("DISTALPHALANX", "Distal phalanx", "C3669027"),
            new BodyPart("ELBOW", "Elbow joint", "16953009"),                                                       //snomed
            new BodyPart("WHOLEBODY", "Entire body", "38266002"),                                                   //snomed
            new BodyPart("ESOPHAGUS", "Esophagus", "32849002"),                                                     //snomed
            new BodyPart("FEMUR", "Femur", "71341001"),                                                             //snomed
            new BodyPart("FOREFETLOCK", "Fetlock of forelimb", "13190002"),                                         //snomed
            new BodyPart("HINDFETLOCK", "Fetlock of hindlimb", "113351006"),                                        //snomed
            new BodyPart("FIBULA", "Fibula", "87342007"),                                                           //snomed
            new BodyPart("FOREFOOT", "Forefoot", "419176008"),                                                      //snomed
            new BodyPart("FRONTALSINUS", "Frontal sinus", "55060009"),                                              //snomed
            new BodyPart("HINDFOOT", "Hindfoot", "416804009"),                                                      //snomed
            new BodyPart("HIP", "Hip joint", "24136001"),                                                           //snomed
            new BodyPart("HUMERUS", "Humerus", "85050009"),                                                         //snomed
            new BodyPart("LSPINE", "Lumbar spine", "122496007"),                                                    //snomed
            new BodyPart("LSSPINE", "Lumbo-sacral spine", "297173004"),                                             //snomed
            new BodyPart("JAW", "Mandible", "91609006"),                                                            //snomed
            new BodyPart(""         , "Mandibular dental arch", "88176008"),                                        //snomed
            new BodyPart(""         , "Mandibular incisor teeth", "442274007"),                                     //snomed
            new BodyPart(""         , "Maxillary dental arch", "39481002"),                                         //snomed
            new BodyPart(""         , "Maxillary incisor teeth", "442100006"),                                      //snomed                 
            new BodyPart("METACARPUS", "Metacarpus", "36455000"),                                                   //snomed
            new BodyPart("METATARSUS", "Metatarsus", "280711000"),                                                  //snomed
            new BodyPart(""         , "Nasal sinus", "2095001"),                                                    //snomed
            new BodyPart("FORENAVICULAR", "Navicular of forefoot", "30518006"),                                     //snomed
            new BodyPart("HINDNAVICULAR", "Navicular of hindfoot", "75772009"),                                     //snomed
            new BodyPart("ORBIT", "Orbital structure", "363654007"),                                                //snomed
            new BodyPart("FOREPASTERN", "Pastern of forefoot", "31329001"),                                         //snomed
            new BodyPart("HINDPASTERN", "Pastern of hindfoot", "18525008"),                                         //snomed
            new BodyPart("PATELLA", "Patella", "64234005"),                                                         //snomed
            new BodyPart("PELVIS", "Pelvis", "816092008"),                                                          //snomed
            new BodyPart("RADIUS", "Radius", "62413002"),                                                           //snomed
            new BodyPart("RADIUSULNA", "Radius and ulna", "110535000"),                                             //snomed
            new BodyPart("SSPINE", "Sacrum", "54735007"),                                                           //snomed
            new BodyPart("SHOULDER", "Shoulder", "16982005"),                                                       //snomed
            new BodyPart("SKULL", "Skull", "89546000"),                                                             //snomed
            new BodyPart("STIFLE", "Stiffle", "116010006"),                                                         //snomed
            new BodyPart("TARSUS", "Tarsus", "108371006"),                                                          //snomed          
            new BodyPart("TSPINE", "Thoracic spine", "122495006"),                                                  //snomed
            new BodyPart("TLSPINE", "Thoraco-lumbar spine", "297172009"),                                           //snomed
            new BodyPart("TIBIA", "Tibia", "12611008"),                                                             //snomed
            new BodyPart("TIBIAFIBULA", "Tibia and fibula", "110536004"),                                           //snomed
            new BodyPart("UGITRACT", "Upper gastro-intestinal tract", "62834003"),                                  //snomed
            new BodyPart("ULNA", "Ulna", "23416004"),                                                               //snomed
            new BodyPart("URETHRA", "Urethra", "13648007"),                                                         //snomed
            new BodyPart("URINARYTRACT", "Urinary tract", "431938005"),                                             //snomed
            new BodyPart("WING", "Wing", "53036007"),                                                               //snomed
        };

        /// <summary>
        /// Rebuilt on every access, like the other properties. Every entry here has a non-empty
        /// first argument and an all-digit third argument. Even so, the first argument is not
        /// unique, because JAW is used for both "Jaw region" and "Mandible". Some pairings differ
        /// from the human list: CHEEK is named "Buccal region of face" here but "Cheek" there,
        /// while both use the third code "60819002". As a result, a lookup by first argument
        /// returns a different display name depending on which list is searched.
        /// </summary>
        public static IEnumerable<BodyPart> SmallAnimal => new[]
        {
            new BodyPart("ADRENAL", "Adrenal gland", "23451007"),                                                   //snomed
            new BodyPart("ANKLE", "Ankle joint", "70258002"),                                                       //snomed
            new BodyPart("AORTA", "Aorta", "15825003"),                                                             //snomed
            new BodyPart("BLADDER", "Bladder", "89837001"),                                                         //snomed
            new BodyPart("BRAIN", "Brain", "12738006"),                                                             //snomed
            new BodyPart("BREAST", "Breast", "76752008"),                                                           //snomed
            new BodyPart("BRONCHUS", "Bronchus", "955009"),                                                         //snomed
            new BodyPart("CHEEK", "Buccal region of face", "60819002"),                                             //snomed
            new BodyPart("CALCANEUS", "Calcaneus", "80144004"),                                                     //snomed
            new BodyPart("CAROTID", "Carotid Artery", "69105007"),                                                  //snomed
            new BodyPart("CEREBELLUM", "Cerebellum", "113305005"),                                                  //snomed
            new BodyPart("CERVIX", "Cervix", "71252005"),                                                           //snomed
            new BodyPart("CLAVICLE", "Clavicle", "51299004"),                                                       //snomed
            new BodyPart("COCCYX", "Coccyx", "64688005"),                                                           //snomed
            new BodyPart("COLON", "Colon", "71854001"),                                                             //snomed
            new BodyPart("CORNEA", "Cornea", "28726007"),                                                           //snomed
            new BodyPart("CORONARYARTERY", "Coronary artery", "41801008"),                                          //snomed
            new BodyPart("DIGIT", "Digit", "82680008"),                                                             //snomed
            new BodyPart("DUODENUM", "Duodenum", "38848004"),                                                       //snomed
            new BodyPart("ELBOW", "Elbow joint", "16953009"),                                                       //snomed
            new BodyPart("ESOPHAGUS", "Esophagus", "32849002"),                                                     //snomed
            new BodyPart("EXTREMITY", "Extremity", "66019005"),                                                     //snomed
            new BodyPart("EYE", "Eye", "81745001"),                                                                 //snomed
            new BodyPart("EYELID", "Eyelid", "80243003"),                                                           //snomed
            new BodyPart("FACE", "Face", "89545001"),                                                               //snomed
            new BodyPart("FEMUR", "Femur", "71341001"),                                                             //snomed
            new BodyPart("FIBULA", "Fibula", "87342007"),                                                           //snomed
            new BodyPart("FINGER", "Finger", "7569003"),                                                            //snomed
            new BodyPart("FOOT", "Foot", "56459004"),                                                               //snomed
            new BodyPart("FRONTALSINUS", "Frontal sinus", "55060009"),                                              //snomed
            new BodyPart("GALLBLADDER", "Gallbladder", "28231008"),                                                 //snomed
            new BodyPart("HAND", "Hand", "85562004"),                                                               //snomed
            new BodyPart("HEAD", "Head", "69536005"),                                                               //snomed
            new BodyPart("HEADNECK", "Head and Neck", "774007"),                                                    //snomed
            new BodyPart("HEART", "Heart", "80891009"),                                                             //snomed
            new BodyPart("HIP", "Hip joint", "24136001"),                                                           //snomed
            new BodyPart("HUMERUS", "Humerus", "85050009"),                                                         //snomed
            new BodyPart("ILEUM", "Ileum", "34516001"),                                                             //snomed
            new BodyPart("ILIUM", "Ilium", "22356005"),                                                             //snomed
            new BodyPart("JAW", "Jaw region", "661005"),                                                            //snomed
            new BodyPart("JEJUNUM", "Jejunum", "21306003"),                                                         //snomed
            new BodyPart("KIDNEY", "Kidney", "64033007"),                                                           //snomed
            new BodyPart("LIVER", "Liver", "10200004"),                                                             //snomed
            new BodyPart("LEG", "Lower leg", "30021000"),                                                           //snomed
            new BodyPart("LUNG", "Lung", "39607008"),                                                               //snomed
            new BodyPart("JAW", "Mandible", "91609006"),                                                            //snomed
            new BodyPart("MAXILLA", "Maxilla", "70925003"),                                                         //snomed
            new BodyPart("FORENAVICULAR", "Navicular of forefoot", "30518006"),                                     //snomed                 
            new BodyPart("NECK", "Neck", "45048000"),                                                               //snomed
            new BodyPart("ORBIT", "Orbital structure", "363654007"),                                                //snomed
            new BodyPart("OVARY", "Ovary", "15497006"),                                                             //snomed
            new BodyPart("PANCREAS", "Pancreas", "15776009"),                                                       //snomed 
            new BodyPart("PAROTID", "Parotid gland", "45289007"),                                                   //snomed
            new BodyPart("PATELLA", "Patella", "64234005"),                                                         //snomed
            new BodyPart("PELVIS", "Pelvis", "816092008"),                                                          //snomed
            new BodyPart("PENIS", "Penis", "18911002"),                                                             //snomed
            new BodyPart("PHARYNX", "Pharynx", "54066008"),                                                         //snomed
            new BodyPart("RADIUS", "Radius", "62413002"),                                                           //snomed
            new BodyPart("RECTUM", "Rectum", "34402009"),                                                           //snomed
            new BodyPart("RIB", "Rib", "113197003"),                                                                //snomed
            new BodyPart("SCAPULA", "Scapula", "79601000"),                                                         //snomed
            new BodyPart("SCLERA", "Sclera", "18619003"),                                                           //snomed
            new BodyPart("SCROTUM", "Scrotum", "20233005"),                                                         //snomed
            new BodyPart("SHOULDER", "Shoulder", "16982005"),                                                       //snomed
            new BodyPart("SKULL", "Skull", "89546000"),                                                             //snomed
            new BodyPart("SPLEEN", "Spleen", "78961009"),                                                           //snomed
            new BodyPart("STERNUM", "Sternum", "56873002"),                                                         //snomed 
            new BodyPart("TMJ", "Temporomandibular joint", "53620006"),                                             //snomed                     
            new BodyPart("TESTIS", "Testis", "40689003"),                                                           //snomed
            new BodyPart("THIGH", "Thigh", "68367000"),                                                             //snomed
            new BodyPart("THUMB", "Thumb", "76505004"),                                                             //snomed
            new BodyPart("THYMUS", "Thymus", "9875009"),                                                            //snomed
            new BodyPart("THYROID", "Thyroid", "69748006"),                                                         //snomed
            new BodyPart("TIBIA", "Tibia", "12611008"),                                                             //snomed
            new BodyPart("TOE", "Toe", "29707007"),                                                                 //snomed
            new BodyPart("TONGUE", "Tongue", "21974007"),                                                           //snomed
            new BodyPart("ULNA", "Ulna", "23416004"),                                                               //snomed        
            new BodyPart("ARM", "Upper arm", "40983000"),                                                           //snomed
            new BodyPart("URETER", "Ureter", "87953007"),                                                           //snomed
            new BodyPart("URETHRA", "Urethra", "13648007"),                                                         //snomed
            new BodyPart("UTERUS", "Uterus", "35039007"),                                                           //snomed
            new BodyPart("VAGINA", "Vagina", "76784001"),                                                           //snomed
            new BodyPart("VULVA", "Vulva", "45292006"),                                                             //snomed
        };
    }
}
