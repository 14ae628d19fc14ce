/*
 * Returns fixed UI strings in the device language, read from Application.systemLanguage on every
 * call. Each getter tests Spanish, German, Italian, French, Russian and Portuguese in turn and
 * falls back to English for any other language. The getters share no state and can be called in
 * any order.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    /// <summary>
    /// Evaluated on each access rather than cached, so each getter reads the platform's current
    /// language when it is called.
    /// </summary>
    SystemLanguage sLang => Application.systemLanguage;

    /// <summary>
    /// Uppercase label. Each branch returns, so the lone else on the last test makes no difference:
    /// any language outside the six gets the English text.
    /// </summary>
    public string GetACTIVATE()
    {
        if (sLang == SystemLanguage.Spanish)
            return "ACTIVAR";

        if (sLang == SystemLanguage.German)
            return "AKTIVIEREN";

        if (sLang == SystemLanguage.Italian)
            return "ATTIVARE";

        if (sLang == SystemLanguage.French)
            return "ACTIVER";

        if (sLang == SystemLanguage.Russian)
            return "АКТИВИРОВАТЬ";

        if (sLang == SystemLanguage.Portuguese)
            return "ATIVAR";

        else return "ACTIVATE";
    }

    /// <summary>
    /// Uppercase label for choosing an item; same six-language chain and English fallback as
    /// GetACTIVATE.
    /// </summary>
    public string GetSELECT()
    {
        if (sLang == SystemLanguage.Spanish)
            return "SELECCIONAR";

        if (sLang == SystemLanguage.German)
            return "AUSWÄHLEN";

        if (sLang == SystemLanguage.Italian)
            return "SELEZIONA";

        if (sLang == SystemLanguage.French)
            return "SÉLECTIONNER";

        if (sLang == SystemLanguage.Russian)
            return "ВЫБРАТЬ";

        if (sLang == SystemLanguage.Portuguese)
            return "SELECIONE";

        else return "SELECT";
    }

    /// <summary>
    /// Text for the item already chosen; tests the same languages in the same order as GetSELECT.
    /// </summary>
    public string GetSELECTED()
    {
        if (sLang == SystemLanguage.Spanish)
            return "SELECCIONADO";

        if (sLang == SystemLanguage.German)
            return "AUSGEWÄHLT";

        if (sLang == SystemLanguage.Italian)
            return "SELEZIONATO";

        if (sLang == SystemLanguage.French)
            return "SÉLECTIONNÉ";

        if (sLang == SystemLanguage.Russian)
            return "Отметить";

        if (sLang == SystemLanguage.Portuguese)
            return "SELECIONADO";

        else return "SELECTED";
    }

    /// <summary>
    /// Title-case heading, not uppercase like the button labels. French and the English fallback
    /// return the same text, so both give Score.
    /// </summary>
    public string GetSCORE()
    {
        if (sLang == SystemLanguage.Spanish)
            return "Puntuación";

        if (sLang == SystemLanguage.German)
            return "Punkte";

        if (sLang == SystemLanguage.Italian)
            return "Punteggio";

        if (sLang == SystemLanguage.French)
            return "Score";

        if (sLang == SystemLanguage.Russian)
            return "Счёт";

        if (sLang == SystemLanguage.Portuguese)
            return "Pontuação";

        else return "Score";
    }

    /// <summary>
    /// Title-case heading; the English fallback is Success.
    /// </summary>
    public string GetSUCCESS()
    {
        if (sLang == SystemLanguage.Spanish)
            return "Éxito";

        if (sLang == SystemLanguage.German)
            return "Erfolg";

        if (sLang == SystemLanguage.Italian)
            return "Successo";

        if (sLang == SystemLanguage.French)
            return "Réussi";

        if (sLang == SystemLanguage.Russian)
            return "Успех";

        if (sLang == SystemLanguage.Portuguese)
            return "Sucesso";

        else return "Success";
    }

    /// <summary>
    /// Title-case pause heading; the English fallback is Paused, and German returns Pause.
    /// </summary>
    public string GetPAUSE()
    {
        if (sLang == SystemLanguage.Spanish)
            return "En pausa";

        if (sLang == SystemLanguage.German)
            return "Pause";

        if (sLang == SystemLanguage.Italian)
            return "Pausa";

        if (sLang == SystemLanguage.French)
            return "En pause";

        if (sLang == SystemLanguage.Russian)
            return "Пауза";

        if (sLang == SystemLanguage.Portuguese)
            return "Pausado";

        else return "Paused";
    }

    /// <summary>
    /// Returns one uppercase instructions paragraph per language. This method chains else-if where
    /// the others use separate ifs; both forms behave the same, because every branch returns.
    /// </summary>
    public string GetInstructions()
    {
        if (sLang == SystemLanguage.Spanish)
            return
            "TOCA PARA DISPARAR. COMBINA 3 O MÁS BOLAS DEL MISMO COLOR PARA ELIMINARLAS. DESTRUYE TODAS LAS BOLAS DE LA CADENA ANTES DE QUE LLEGUE A LA PARTE INFERIOR. TOCA LA RANA PARA CAMBIAR ENTRE LA BOLA ACTUAL Y LA SIGUIENTE. USA POTENCIADORES PARA DESPEJAR EL TABLERO DE JUEGO ANTES.";

        else if (sLang == SystemLanguage.German)
            return
            "TIPPE, UM ZU SCHIESSEN. KOMBINIERE 3 ODER MEHR GLEICHFARBIGE MURMELN, UM SIE ABZURÄUMEN. ZERSTÖRE ALLE MURMELN IN DER KETTE, BEVOR DIESE DAS ENDE ERREICHT. TIPPE AUF DEN FROSCH, UM ZWISCHEN DER AKTUELLEN UND DER NÄCHSTEN MURMEL UMZUSCHALTEN. VERWENDE POWER-UPS, UM DAS SPIELFELD SCHNELLER ABZURÄUMEN.";


        else if (sLang == SystemLanguage.Italian)
            return
            "TOCCA PER TIRARE. ABBINA 3 O PIÙ BIGLIE DELLO STESSO COLORE PER ELIMINARLE. DISTRUGGI TUTTE LE BIGLIE CONSECUTIVE PRIMA DELLA FINE. TOCCA LA RANA PER PASSARE DALLA BIGLIA ATTUALE A QUELLA SUCCESSIVA. UTILIZZA I POTENZIAMENTI PER SVUOTARE PIÙ VELOCEMENTE IL TABELLONE.";

        else if (sLang == SystemLanguage.French)
            return
            "TOUCHEZ POUR TIRER. ASSOCIEZ AU MOINS 3 BILLES DE MÊME COULEUR POUR LES ÉLIMINER. DÉTRUISEZ TOUTES LES BILLES DE LA CHAÎNE AVANT QU'ELLE N'ATTEIGNE LA FIN. TOUCHEZ LA GRENOUILLE POUR BASCULER ENTRE LA BILLE ACTUELLE ET LA SUIVANTE. UTILISEZ DES BONUS POUR VIDER LE PLATEAU PLUS RAPIDEMENT.";

        else if (sLang == SystemLanguage.Russian)
            return
            "НАЖМИТЕ, ЧТОБЫ СТРЕЛЯТЬ. СОСТАВЛЯЙТЕ РЯДЫ ИЗ 3 ИЛИ БОЛЕЕ ШАРИКОВ ОДНОГО ЦВЕТА, ЧТОБЫ УНИЧТОЖИТЬ ИХ. УНИЧТОЖЬТЕ ВСЕ ШАРИКИ В ЦЕПОЧКЕ, ПОКА ОНИ НЕ ДОСТИГЛИ КОНЦА. НАЖМИТЕ НА ЛЯГУШКУ, ЧТОБЫ ПЕРЕКЛЮЧИТЬСЯ МЕЖДУ ТЕКУЩИМ И СЛЕДУЮЩИМ ШАРИКОМ. ИСПОЛЬЗУЙТЕ БОНУСЫ, ЧТОБЫ БЫСТРЕЕ ОЧИСТИТЬ СТОЛ.";

        else if (sLang == SystemLanguage.Portuguese)
            return
            "TOQUE PARA ATIRAR. COMBINE 3 OU MAIS BOLAS DE GUDE DA MESMA COR PARA ELIMINÁ-LAS. DESTRUA TODAS AS BOLAS DE GUDE NA CADEIA ANTES QUE ELA ATINJA O FIM TOQUE NA RÃ PARA ALTERNAR ENTRE A BOLA DE GUDE ATUAL E A PRÓXIMA. USE POWER-UPS PARA LIMPAR O TABULEIRO MAIS RAPIDAMENTE.";

        else return "TAP TO SHOOT. MATCH 3 OR MORE SAME-COLOURED MARBLES TO ELIMINATE THEM. DESTROY ALL MARBLES IN THE CHAIN BEFORE IT HITS THE END. TAP THE FROG TO SWAP BETWEEN THE CURRENT AND NEXT MARBLE. USE POWER-UPS TO CLEAR THE BOARD FASTER.";
    }
}
