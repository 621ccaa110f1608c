# Office 2007 black
GroupBoxHeader.BackColor = #BEBEBE
GroupBoxHeader.ForeColor = #000000
ExplorerBarGroupHeader.BackColor = #A8A8A8
ExplorerBarGroupHeader.ForeColor = #FFFFFF
ExplorerBarSelectedGroupHeader.BackColor = #FFE2A0
Tab.BackColor = #BEBEBE
SelectedTab.BackColor = #F0F0F0
