<?xml version="1.0" encoding="utf-8"?>
<!-- Style library of the toolbar: one style set per name the controls use.
     backColor, foreColor: colours at rest; hotBackColor: colour under the mouse; fontWeight: Bold or Normal.
     A control whose style set name is missing here takes the "Default" set. -->
<styleLibrary>
  <styleSet name="Default"              backColor="#EFEFEF" foreColor="#333333" hotBackColor="#FFD8B0" fontWeight="Normal"/>
  <styleSet name="Onglet"               backColor="#FF6600" foreColor="#FFFFFF" hotBackColor="#FF7F26" fontWeight="Bold"/>
  <styleSet name="OngletIconBg"         backColor="#F26000" foreColor="#FFFFFF" hotBackColor="#FF8C40" fontWeight="Bold"/>
  <styleSet name="Menu"                 backColor="#FFFFFF" foreColor="#1A1A1A" hotBackColor="#FFE6CC" fontWeight="Normal"/>
  <styleSet name="Chevron"              backColor="#E0E0E0" foreColor="#FF6600" hotBackColor="#FFD8B0" fontWeight="Bold"/>
  <styleSet name="ChevronOnglet"        backColor="#FF6600" foreColor="#000000" hotBackColor="#FF7F26" fontWeight="Bold"/>
  <styleSet name="ButtonIcon"           backColor="#F7F7F7" foreColor="#333333" hotBackColor="#FFE0C0" fontWeight="Normal"/>
  <styleSet name="ButtonIconBg"         backColor="#D6D6D6" foreColor="#333333" hotBackColor="#FFB877" fontWeight="Normal"/>
  <styleSet name="ButtonText"           backColor="#E8E8E8" foreColor="#000000" hotBackColor="#FFD0A0" fontWeight="Normal"/>
  <styleSet name="ButtonTextIcon"       backColor="#E3E3E3" foreColor="#222222" hotBackColor="#FFCC99" fontWeight="Normal"/>
  <styleSet name="AuthentButton_Unknow" backColor="#4D4D4D" foreColor="#FFFFFF" hotBackColor="#6B6B6B" fontWeight="Bold"/>
  <styleSet name="boutonEditBox"        backColor="#FF6600" foreColor="#FFFFFF" hotBackColor="#FF8533" fontWeight="Bold"/>
</styleLibrary>
