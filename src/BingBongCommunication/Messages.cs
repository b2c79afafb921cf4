namespace BingBongCommunication
{
    // The mod's own toasts, in the game's language order EN, FR, IT, GE, SP,
    // SP_LA, PT, RU, UKR, CH, TW, JP, KR, PL, TR.
    internal static class Messages
    {
        internal static string HandsFull => Pick(
            "Your hands are full",                       // EN
            "Vous avez les mains pleines",               // FR
            "Hai le mani occupate",                      // IT
            "Deine Hände sind voll",                     // GE
            "Tienes las manos ocupadas",                 // SP
            "Tienes las manos ocupadas",                 // SP_LA
            "Suas mãos estão ocupadas",                  // PT
            "У вас заняты руки",                         // RU
            "У вас зайняті руки",                        // UKR
            "你的双手被占用了",                          // CH
            "你的雙手被佔用了",                          // TW
            "両手がふさがっています",                    // JP
            "양손이 사용 중입니다",                      // KR
            "Masz zajęte ręce",                          // PL
            "Ellerin dolu"                               // TR
        );

        internal static string Climbing => Pick(
            "You can't do that while climbing",              // EN
            "Impossible pendant l'escalade",                 // FR
            "Non puoi farlo mentre ti arrampichi",           // IT
            "Das geht nicht beim Klettern",                  // GE
            "No puedes hacerlo mientras escalas",            // SP
            "No puedes hacerlo mientras escalas",            // SP_LA
            "Você não pode fazer isso enquanto escala",      // PT
            "Нельзя во время лазания",                       // RU
            "Не можна під час лазіння",                      // UKR
            "攀爬时无法使用",                                // CH
            "攀爬時無法使用",                                // TW
            "何かを掴んでいるので使えません",                // JP
            "등반 중에는 사용할 수 없습니다",                // KR
            "Nie możesz tego zrobić podczas wspinaczki",     // PL
            "Tırmanırken bunu yapamazsın"                    // TR
        );

        internal static string NotFound => Pick(
            "Bing Bong not found",                        // EN, diagnostic
            "Bing Bong introuvable",                      // FR
            "Bing Bong non trovato",                      // IT
            "Bing Bong nicht gefunden",                   // GE
            "No se encontró a Bing Bong",                 // SP
            "No se encontró a Bing Bong",                 // SP_LA
            "Bing Bong não encontrado",                   // PT
            "Бинг Бонг не найден",                        // RU
            "Бінг Бонга не знайдено",                     // UKR
            "找不到Bing Bong",                            // CH
            "找不到Bing Bong",                            // TW
            "BingBongが見つかりません",                   // JP
            "빙봉을 찾을 수 없습니다",                    // KR
            "Nie znaleziono Bing Bonga",                  // PL
            "Bing Bong bulunamadı"                        // TR
        );

        // Any language outside the list falls back to English.
        private static string Pick(params string[] byLanguage)
        {
            int language = (int)LocalizedText.CURRENT_LANGUAGE;
            // Negative or out-of-range values, including new languages added after TR, show
            // English.
            return language >= 0 && language < byLanguage.Length ? byLanguage[language] : byLanguage[0];
        }
    }
}
